/*
 * Page whose bindings read a UserInfoViewModel built from the given user, or from null when the
 * constructor gets no argument.
 */
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// UserInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoPage 
    {

        public UserInfoPage(UserInfo userInfo = null)
        {
            this.InitializeComponent();
            this.DataContext =new UserInfoViewModel(userInfo);
        }
    }
}
