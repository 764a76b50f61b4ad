/*
 * Ends the current edit session through EditManager.EndEdit, then returns the ribbon to its
 * non-editing state and clears the shared editor and layer. It reverses the control states that
 * StartEditTool sets.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Ribbon;
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Controls;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Models;
    using System.Linq;

    class EndEditTool : BaseTool
    {
        IEngineEditor pEngineEditor;
        ILocalization Localization;

        public EndEditTool(ILocalization localization)
        {
            Localization = localization;
        }

        public override void OnCreate(object hook)
        {
            pEngineEditor = EditManager.EngineEditor;
        }

        public override void OnClick()
        {
            EditManager.EndEdit(pEngineEditor, Localization);

            // Each control is found by the Id of the ControlItem in its Tag. StartEdit is
            // re-enabled, while the editor tool group, the combo box group and FinishEdit are
            // disabled.
            AppHost.Current.PluginProvider.Gets<BarButtonItem>().Where(p => (p.Tag as ControlItem).Id == "StartEdit").FirstOrDefault().IsEnabled = true;
            AppHost.Current.PluginProvider.Gets<RibbonPageGroup>().FirstOrDefault(p => (p.Tag as ControlItem).Id == "EditorTools").IsEnabled = false;
            AppHost.Current.PluginProvider.Gets<RibbonPageGroup>().FirstOrDefault(p => (p.Tag as ControlItem).Id == "EditorComboBox").IsEnabled = false;
            AppHost.Current.PluginProvider.Gets<BarButtonItem>().Where(p => (p.Tag as ControlItem).Id == "FinishEdit").FirstOrDefault().IsEnabled = false;

            // With the editor cleared first, the edit layers become null too, so clearing
            // CurrentLyr never calls SetTargetLayer.
            EditManager.EngineEditor = null;
            EditManager.CurrentLyr = null;
        }
    }
}
