/*
 * Window that binds the given DataTransmissionViewModel and ends the ADB process after it closes.
 * Two grid handlers show the grid's second child while the pointer is over it and hide it again
 * when the pointer leaves.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows.Input;
using System.Windows.Controls;
using WelleNo.GaltaTec.Lib.Services;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataTransmissionPage.xaml 的交互逻辑
    /// </summary>
    public partial class DataTransmissionPage : ThemedWindow
    {
        public DataTransmissionPage(DataTransmissionViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;

            // The handler runs on Closed, so every way of closing this window ends the ADB process
            // through AdbServiceExtension.
            this.Closed += (s, e) => AdbServiceExtension.KillAdbProcess();
        }

        // 切换底色
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Children[1].Visibility = Visibility.Visible;
        }

        // 恢复底色
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Grid).Children[1].Visibility = Visibility.Hidden;
        }
    }
}
