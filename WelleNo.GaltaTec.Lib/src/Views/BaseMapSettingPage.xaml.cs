/*
 * Shows a themed window bound to a BaseMapSettingViewModel built from the injected BaseMapInfo
 * service and localization.
 */
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// BaseMapSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class BaseMapSettingPage : DevExpress.Xpf.Core.ThemedWindow
    {
        public BaseMapSettingPage(IService<BaseMapInfo> baseMapInfo, WelleNo.Plugin.ILocalization localization)
        {
            InitializeComponent();
            // Both dependencies go straight to the view model, and the window keeps no reference
            // to them.
            DataContext = new BaseMapSettingViewModel(baseMapInfo, localization);
        }
    }
}
