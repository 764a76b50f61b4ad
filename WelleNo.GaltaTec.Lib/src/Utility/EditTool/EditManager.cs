/*
 * Keeps the engine editor shared by all edit tools as static state, along with the edit task and
 * edit-layers view derived from it and the layer being edited. Setting EngineEditor refreshes both
 * derived properties, and setting CurrentLyr makes that layer the editor's target, so EngineEditor
 * has to be set first. StartEdit opens a session on the layer's workspace, versioned for remote
 * databases. EndEdit asks whether to save pending edits and then closes the session.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Geodatabase;
    using WelleNo.Plugin;
    using System;

    class EditManager
    {
        /// <summary>
        /// Only the EngineEditor setter writes this field, which keeps pEngineEditTask and
        /// pEngineEditLayers in step with it.
        /// </summary>
        private static IEngineEditor engineEditor;
        public static IEngineEditor EngineEditor
        {
            get
            {
                return engineEditor;
            }
            set
            {
                engineEditor = value;
                // Assigning null also clears the task and the edit layers, through the
                // null-conditional access and the as cast.
                pEngineEditTask = engineEditor?.CurrentTask;
                pEngineEditLayers = engineEditor as IEngineEditLayers;
            }
        }
        public static IEngineEditTask pEngineEditTask { get; set; }
        public static IEngineEditLayers pEngineEditLayers { get; set; }

        static IFeatureLayer currentLyr;
        public static IFeatureLayer CurrentLyr
        {
            get
            {
                return currentLyr;
            }
            set
            {
                currentLyr = value;
                // Assigning null, or assigning before an editor is set, only stores the layer and
                // leaves the editor's target unchanged.
                if (pEngineEditLayers != null && currentLyr != null)
                {
                    // Sets the layer as target with subtype 0.
                    pEngineEditLayers.SetTargetLayer(currentLyr, 0);
                }
            }
        }

        /// <summary>
        /// Scales a pixel count by the map width of one pixel. With a device frame 800 pixels wide
        /// and visible bounds 1600 map units wide, one pixel is 2 units, so 4 pixels give 8 units.
        /// </summary>
        public static double ConvertPixelsToMapUnits(IActiveView activeView, double pixelUnits)
        {
            // Width of the view in device pixels.
            int pixelExtent = activeView.ScreenDisplay.DisplayTransformation.get_DeviceFrame().right - activeView.ScreenDisplay.DisplayTransformation.get_DeviceFrame().left; //获取屏幕范围   
            double realWorldDisplayExtent = activeView.ScreenDisplay.DisplayTransformation.VisibleBounds.Width;
            double sizeOfOnePixel = realWorldDisplayExtent / pixelExtent;

            return pixelUnits * sizeOfOnePixel;
        } 

        public static void StartEdit(IEngineEditor pEngineEditor, IFeatureLayer pCurrentLyr, AxMapControl Map)
        {
            // Leaves without changes when a session is already open or no layer is given, so a
            // second call does not restart editing.
            if (pEngineEditor.EditState != esriEngineEditState.esriEngineStateNotEditing)
                return;
            if (pCurrentLyr == null)
            {
                return;
            }
            IWorkspace pWorkspace = (pCurrentLyr.FeatureClass as IDataset).Workspace;
            // Remote database workspaces get a versioned session and all other workspace types get
            // a non-versioned one.
            if (pWorkspace.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                pEngineEditor.EditSessionMode = esriEngineEditSessionMode.esriEngineEditSessionModeVersioned;
            }
            else
            {
                pEngineEditor.EditSessionMode = esriEngineEditSessionMode.esriEngineEditSessionModeNonVersioned;
            }
            //esriEngineEditSessionModeUnknown -1未知 //esriEngineEditSessionModeVersioned 0开启版本化编辑 //esriEngineEditSessionModeNonVersioned 1开启非版本化编辑
            pEngineEditTask = pEngineEditor.GetTaskByUniqueName("ControlToolsEditing_CreateNewFeatureTask"); //默认创建要素编辑工具
            pEngineEditor.CurrentTask = pEngineEditTask;
            pEngineEditor.EnableUndoRedo(true);
            pEngineEditor.StartEditing(pWorkspace, Map.Map);
        }

        /// <summary>
        /// Does nothing when the editor has no edit workspace. With unsaved edits the user is
        /// asked, and only OK or Yes saves. Without edits the session is closed without saving.
        /// </summary>
        public static void EndEdit(IEngineEditor pEngineEditor, ILocalization Localization)
        {
            IWorkspaceEdit pWorkspaceEdit = pEngineEditor.EditWorkspace as IWorkspaceEdit;
            if (pWorkspaceEdit == null)
            {
                return;
            }
            bool success = false;
            bool IsSave = false;
            pWorkspaceEdit.HasEdits(ref success);
            if (success)
            {
                System.Windows.MessageBoxResult dr = MessageService.ShowQueryMessage(Localization.GetString("EndEditQueryString"), Localization.GetString("EndEditString"));
                IsSave = (dr == System.Windows.MessageBoxResult.OK || dr == System.Windows.MessageBoxResult.Yes);
                // If the editor is no longer in the editing state once the prompt closes, the
                // method returns without stopping anything.
                if (pEngineEditor?.EditState != esriEngineEditState.esriEngineStateEditing)
                {
                    return;
                }
            }
            if (pWorkspaceEdit.IsBeingEdited())
            {
                try
                {
                    pEngineEditor.StopEditing(IsSave);
                    // If the workspace still reports an edit session after the editor stops, it is
                    // stopped directly with the same save choice.
                    if (pWorkspaceEdit.IsBeingEdited())
                    {
                        pWorkspaceEdit.StopEditing(IsSave);
                    }
                }
                catch
                {
                    // When stopping throws, the editor is asked once more to stop and the open
                    // workspace edit operation is aborted.
                    pEngineEditor.StopEditing(IsSave);
                    pWorkspaceEdit.AbortEditOperation();
                }
            }
        }
    }
}
