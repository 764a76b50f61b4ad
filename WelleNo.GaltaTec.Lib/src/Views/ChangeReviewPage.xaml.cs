/*
 * Shows a themed window bound to a ChangeReviewViewModel supplied by the caller.
 */
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// ChangeReviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeReviewPage : DevExpress.Xpf.Core.ThemedWindow
    {
        public ChangeReviewPage(ChangeReviewViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            // vm.page is set to this window before vm.initial() runs, so the view model already
            // holds its window when initial starts.
            vm.page = this;
            vm.initial();
          
        }


    }
}
