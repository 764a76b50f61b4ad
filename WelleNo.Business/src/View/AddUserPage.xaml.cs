/*
 * Code-behind for a user editing page, plus a converter for user status codes. The parameterless
 * constructor passes null to the SysUserinfo constructor. Only a non-null user gets an
 * AddUserViewModel, built from that user cast to UserModel; otherwise no DataContext is set here.
 * The organ popup's selection event writes into the view model's SelectedOrgan.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;
using WelleNo.DbModels;

namespace WelleNo.Business.View
{
    /// <summary>
    /// AddUserPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddUserPage
    {
        public AddUserPage()
            : this(null)
        {
        }

        public AddUserPage(SysUserinfo user)
        {
            InitializeComponent();
            if (user != null)
                DataContext = new AddUserViewModel((UserModel)user);
        }

        /// <summary>
        /// Takes the first selected organ, or null when the list is empty; the cast throws unless
        /// DataContext is an AddUserViewModel.
        /// </summary>
        private void Popup_SelectionChanged(object sender, IReadOnlyList<OrganModel> e)
        {
            ((AddUserViewModel)DataContext).SelectedOrgan = e.Count > 0 ? e[0] : null;
        }
    }

    internal class UserStatusNumberToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "可用（首次登陆需要修改密码）";
            // Parses the value's text as a short, so non-numeric text throws; code 2 and any other
            // unlisted code show the plain available label.
            switch (short.Parse(value.ToString()))
            {
                case 1:
                    return "可用（首次登陆需要修改密码）";
                case 3:
                    return "禁用";
                case 4:
                    return "删除";
            }
            return "可用";
        }

        /// <summary>
        /// Any text that matches none of the three labels, including the plain available label,
        /// maps back to 2.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((string) value)
            {
                case "可用（首次登陆需要修改密码）":
                    return 1;
                case "禁用":
                    return 3;
                case "删除":
                    return 4;
            }
            return 2;
        }
    }
}
