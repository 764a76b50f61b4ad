/*
 * Page that loads its XAML and then uses a UserManagementViewModel built by the caller as its
 * DataContext.
 */
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// UserManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementPage 
    {
        public UserManagementPage(UserManagementViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
