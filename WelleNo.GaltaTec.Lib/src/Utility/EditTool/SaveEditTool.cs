/*
 * Saves pending edits without leaving edit mode: it stops the editor's session with saving and at
 * once starts a new one on the same workspace and map. OnCreate must first copy the shared editor
 * from EditManager. With no editor or no active session, a click does nothing.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Ribbon;
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.SystemUI;
    using WelleNo.Plugin.Models;
    using WelleNo.Plugin;
    using ESRI.ArcGIS.Geodatabase;
    using System.Windows;

    class SaveEditTool : BaseTool
    {
        IEngineEditor pEngineEditor;
        private ILocalization Localization;
        AxMapControl Map { get; set; }
        
        public SaveEditTool(AxMapControl map, ILocalization localization)
        {
            Map = map;
            Localization = localization;
        }

        public override void OnCreate(object hook)
        {
            pEngineEditor = EditManager.EngineEditor;

        }
        public override void OnClick()
        {
            if (pEngineEditor?.EditState != esriEngineEditState.esriEngineStateEditing)
            {
                return;
            }
            IWorkspace pWorkspace = pEngineEditor.EditWorkspace;
            IWorkspaceEdit pWorkspaceEdit = pWorkspace as IWorkspaceEdit;
            bool success = false;
            // HasEdits writes into success whether the workspace holds unsaved edits; with none,
            // the click ends without prompting.
            pWorkspaceEdit.HasEdits(ref success);
            if (success)
            {
                MessageBoxResult dr = MessageService.ShowQueryMessage(Localization.GetString("EndEditQueryString"), Localization.GetString("Save"));
                // Cancel or a closed prompt leaves edits pending, and OK or Yes saves. Any other
                // answer, such as No, also leaves everything unchanged.
                if (dr == MessageBoxResult.Cancel || dr == MessageBoxResult.None)
                {
                    return;
                }
                if (dr == MessageBoxResult.OK || dr == MessageBoxResult.Yes)
                {
                    // Stopping with true commits the edits, and the immediate restart on the same
                    // workspace and map keeps the user in edit mode.
                    pEngineEditor.StopEditing(true);
                    pEngineEditor.StartEditing(pWorkspace, Map.Map);
                }
            }
        }
    }
}
