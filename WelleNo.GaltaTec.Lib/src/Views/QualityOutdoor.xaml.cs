/*
 * Hosts the outdoor quality window. It binds the view model, gives it this window and initializes
 * it. On close it clears the shared current map and then asks the view model to delete its layers.
 */
using DevExpress.Xpf.Editors;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// QualityOutdoor.xaml 的交互逻辑
    /// </summary>
    public partial class QualityOutdoor : DevExpress.Xpf.Core.ThemedWindow
    {


        public QualityOutdoor( QualityOutdoorViewModel vm) 
        {
  
            this.InitializeComponent();

            DataContext = vm;


            vm.page = this;

            vm.init();

            vm.page.Closed += (s,e)=>
            {
                GlobalUI.ClearCurrentMap();
                (this.DataContext as QualityOutdoorViewModel).DeleteLayers();
            };
        }
    }
}
