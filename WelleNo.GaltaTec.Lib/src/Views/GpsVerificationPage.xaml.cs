/*
 * Window bound to a GpsVerificationViewModel that forwards checkbox clicks to the view model's
 * ChangeCheckStatusCommand.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// GpsVerificationPage.xaml 的交互逻辑
    /// </summary>
    public partial class GpsVerificationPage : ThemedWindow
    {
        public GpsVerificationPage(GpsVerificationViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// The clicked CheckBox itself is passed as the command parameter, and the view model is
        /// read from DataContext at click time.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as GpsVerificationViewModel).ChangeCheckStatusCommand.Execute(sender as CheckBox);
        }
    }
}
