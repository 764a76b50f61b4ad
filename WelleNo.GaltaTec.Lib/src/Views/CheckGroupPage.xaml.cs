/*
 * Themed window for group checking. The caller supplies the CheckGroupViewModel, which becomes its
 * DataContext.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// CheckGroupPage.xaml 的交互逻辑
    /// </summary>
    public partial class CheckGroupPage : ThemedWindow
    {
        public CheckGroupPage(CheckGroupViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
