/*
 * Window that binds the given LabelInfoViewModel and stores a reference to itself in the view
 * model's page field.
 */
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// LabelInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class LabelInfoPage : ThemedWindow
    {
        public LabelInfoPage(LabelInfoViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.page = this;
        }
    }
}
