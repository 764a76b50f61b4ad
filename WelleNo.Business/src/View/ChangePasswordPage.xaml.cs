/*
 * Shows the password change page for the given user, with a ChangePasswordViewModel built from
 * that SysUserinfo after the XAML loads.
 */
using WelleNo.Business.ViewModel;
using WelleNo.DbModels;
using System.Windows;

namespace WelleNo.Business.View
{
    /// <summary>
    /// ChangePasswordPage.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordPage
    {
        public ChangePasswordPage(SysUserinfo sysUserinfo)
        {
            InitializeComponent();
            DataContext = new ChangePasswordViewModel(sysUserinfo);
        }
    }
}
