/*
 * Switches the ribbon into editing mode: StartEdit is disabled, and the editor tool group, the
 * combo box group and FinishEdit are enabled. It opens no edit session itself, and OnCreate keeps
 * no state.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Ribbon;
    using ESRI.ArcGIS.ADF.BaseClasses;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Models;
    using System.Linq;

    class StartEditTool : BaseTool
    {
        public StartEditTool()
        {
        }

        public override void OnCreate(object hook)
        {
            
        }

        public override void OnClick()
        {
            // Each control is looked up by the Id of the ControlItem stored in its Tag, matching
            // the Ids that EndEditTool toggles back.
            AppHost.Current.PluginProvider.Gets<BarButtonItem>().Where(p => (p.Tag as ControlItem).Id == "StartEdit").FirstOrDefault().IsEnabled = false;
            AppHost.Current.PluginProvider.Gets<RibbonPageGroup>().FirstOrDefault(p => (p.Tag as ControlItem).Id == "EditorTools").IsEnabled = true;
            AppHost.Current.PluginProvider.Gets<RibbonPageGroup>().FirstOrDefault(p => (p.Tag as ControlItem).Id == "EditorComboBox").IsEnabled = true;
            AppHost.Current.PluginProvider.Gets<BarButtonItem>().Where(p => (p.Tag as ControlItem).Id == "FinishEdit").FirstOrDefault().IsEnabled = true;
        }

    }
}
