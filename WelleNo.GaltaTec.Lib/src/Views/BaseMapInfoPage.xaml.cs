/*
 * Shows a themed window whose view model is built from a BaseMapInfo that the caller may pass.
 */
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// BaseMapInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class BaseMapInfoPage : DevExpress.Xpf.Core.ThemedWindow
    {
        public BaseMapInfoPage(BaseMapInfo info = null)
        {
            InitializeComponent();
            // When no info is given, null goes straight to BaseMapInfoViewModel.
            DataContext = new BaseMapInfoViewModel(info);
        }
    }
}
