/*
 * Window that binds the given GeologyVerificationViewModel and stores a reference to itself in the
 * view model's page field.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// GeologyVerificationPage.xaml 的交互逻辑
    /// </summary>
    public partial class GeologyVerificationPage : ThemedWindow
    {
       
        public GeologyVerificationPage(GeologyVerificationViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.page = this;
        }

      
    }
}
