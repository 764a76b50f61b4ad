/*
 * Window bound to a GroupManagementViewModel. Once the window closes, it asks the view model to
 * clear invalid groups through ClearInValidGroup.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// GroupManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class GroupManagementPage : ThemedWindow
    {
        public GroupManagementPage(GroupManagementViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            // The view model is read from DataContext when the window closes, not taken from the
            // constructor argument.
            this.Closed += (s, e) => (DataContext as GroupManagementViewModel).ClearInValidGroup();
        }
    }
}
