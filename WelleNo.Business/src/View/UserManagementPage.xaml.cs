/*
 * Runs the user-management window: it hands the window and its Catalog tree to
 * UserManagementViewModel and runs the search command when Enter is pressed. It fills Catalog with
 * the organisation tree, built by a UserControlOrgan instance used only as a loader. CanEdit shows
 * or hides the editing column and buttons. A converter maps a numeric user status to a bool.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;

using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelleNo.Business.View
{
    /// <summary>
    /// UserManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementPage : ThemedWindow
    {
        public UserManagementPage()
        {
            InitializeComponent();
            ((UserManagementViewModel)DataContext).TreeView = this.Catalog;

            // The last argument true makes the handler run even when the text box has already
            // marked KeyUp as handled.
            TextBoxSearch.AddHandler(KeyUpEvent, new KeyEventHandler((s, e) =>
             {
                 if (e.Key == Key.Return)
                     ((UserManagementViewModel)DataContext).SearchCommand.Execute(TextBoxSearch.Text);
             }), true);

            // pTree is a field initializer, so it exists before this constructor body runs; its
            // own constructor also starts a load for its popup tree.
            pTree.GetOrganTreeNodesAsync()
                .ContinueWith(r =>
                {
                    this.Catalog.ItemsSource = r.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext());

            ((TreeListControl)this.Catalog.Content).View.AllowDragDrop = false;
            ((UserManagementViewModel)DataContext).Window = this;
        }


        public bool CanEdit
        {
            set { this.SetValue(CanEditProperty, value); }
            get { return (bool)this.GetValue(CanEditProperty); }
        }
        /// <summary>
        /// The callback fires only when the value changes, so with the default of true the editing
        /// controls keep their XAML state until CanEdit is first set.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(nameof(CanEdit), typeof(bool), typeof(UserManagementPage), new PropertyMetadata(true, (s, e) =>
            {
                var CanEdit = (bool)e.NewValue;
                var sender = s as UserManagementPage;

                var visibility = CanEdit ? Visibility.Visible : Visibility.Collapsed;

                sender.UserOperationColumn.Visible = CanEdit;
                sender.AddOrgan.Visibility = visibility;
                sender.AddUser.Visibility = visibility;
                sender.BatchDelete.Visibility = visibility;
            }));

        public  UserControlOrgan pTree = new UserControlOrgan();
    }

    class UserStatusToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing status counts as enabled.
            if (value == null)
                return true;

            // Any value that parses to a non-zero short counts as true. Example: "1" gives true
            // and "0" gives false. Text that is not a number throws a FormatException, and a value
            // outside the short range throws an OverflowException.
            switch (short.Parse(value.ToString()))
            {
                case 0:
                    return false;
                default:
                    return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Writes back a boxed int, 1 or 0, not a short.
            return (bool)value ? 1 : 0;
        }
    }
}
