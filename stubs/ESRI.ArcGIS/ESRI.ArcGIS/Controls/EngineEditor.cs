// Stand-in for the engine editor of ESRI.ArcGIS.Controls: an edit session on one workspace through
// its IWorkspaceEdit, with the edit task named by the code.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Controls
{
    public interface IEngineEditTask
    {
        string Name { get; }
        string UniqueName { get; }
    }

    public class EngineEditTask : IEngineEditTask
    {
        public EngineEditTask(string uniqueName) { UniqueName = uniqueName; Name = uniqueName; }
        public string Name { get; }
        public string UniqueName { get; }
    }

    public interface IEngineEditor
    {
        esriEngineEditState EditState { get; }
        esriEngineEditSessionMode EditSessionMode { get; set; }
        IEngineEditTask CurrentTask { get; set; }
        IEngineEditTask GetTaskByUniqueName(string name);
        IWorkspace EditWorkspace { get; }
        IMap Map { get; }
        void EnableUndoRedo(bool enable);
        void StartEditing(IWorkspace workspace, IMap map);
        void StopEditing(bool saveChanges);
        void StartOperation();
        void StopOperation(string name);
        void AbortOperation();
    }

    public interface IEngineEditLayers
    {
        IFeatureLayer TargetLayer { get; }
        void SetTargetLayer(IFeatureLayer layer, int subtype);
    }

    public class EngineEditor : IEngineEditor, IEngineEditLayers
    {
        private bool undoRedo;
        public esriEngineEditState EditState { get; private set; }
        public esriEngineEditSessionMode EditSessionMode { get; set; }
        public IEngineEditTask CurrentTask { get; set; }
        public IEngineEditTask GetTaskByUniqueName(string name) => new EngineEditTask(name);
        public IWorkspace EditWorkspace { get; private set; }
        public IMap Map { get; private set; }
        public void EnableUndoRedo(bool enable) => undoRedo = enable;

        public void StartEditing(IWorkspace workspace, IMap map)
        {
            if (EditState != esriEngineEditState.esriEngineStateNotEditing) throw new COMException("An edit session is already open.");
            ((IWorkspaceEdit)workspace).StartEditing(undoRedo);
            EditWorkspace = workspace;
            Map = map;
            EditState = esriEngineEditState.esriEngineStateEditing;
        }

        public void StopEditing(bool saveChanges)
        {
            if (EditWorkspace is IWorkspaceEdit edit && edit.IsBeingEdited()) edit.StopEditing(saveChanges);
            EditWorkspace = null;
            Map = null;
            EditState = esriEngineEditState.esriEngineStateNotEditing;
        }

        public void StartOperation() => (EditWorkspace as IWorkspaceEdit)?.StartEditOperation();
        /// <summary>
        /// The name is ignored in this stub, unlike the ArcGIS engine editor, which uses it as the
        /// operation's label in undo and redo.
        /// </summary>
        public void StopOperation(string name) => (EditWorkspace as IWorkspaceEdit)?.StopEditOperation();
        public void AbortOperation() => (EditWorkspace as IWorkspaceEdit)?.AbortEditOperation();
        public IFeatureLayer TargetLayer { get; private set; }
        /// <summary>
        /// The subtype argument is ignored in this stub, whereas the ArcGIS engine editor also sets
        /// the target subtype.
        /// </summary>
        public void SetTargetLayer(IFeatureLayer layer, int subtype) => TargetLayer = layer;
    }
    public class EngineEditorClass : EngineEditor { }
}
