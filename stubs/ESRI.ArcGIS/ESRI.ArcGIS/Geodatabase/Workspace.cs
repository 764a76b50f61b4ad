// Stand-in for workspaces of ESRI.ArcGIS.Geodatabase: a workspace keeps its datasets in memory for the
// life of the process, found again by its path; edit sessions and edit operations keep snapshots of
// the rows so that undo, redo and stopping without saving restore them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
    }

    public interface IWorkspace2 : IWorkspace { }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        ITable OpenTable(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }

    public interface IFeatureWorkspaceManage
    {
        void DeleteByName(IDatasetName name);
    }

    public interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string name);
    }
    public interface IRasterWorkspace2 : IRasterWorkspace { }

    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        bool IsBeingEdited();
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        void UndoEditOperation();
        void RedoEditOperation();
        void HasUndos(ref bool hasUndos);
        void HasEdits(ref bool hasEdits);
        void HasRedos(ref bool hasRedos);
        void EnableUndoRedo();
    }

    public interface IWorkspaceEdit2 : IWorkspaceEdit
    {
        bool IsInEditOperation { get; }
    }

    public class Workspace : IWorkspace2, IFeatureWorkspace, IFeatureWorkspaceManage, IRasterWorkspace2, IWorkspaceEdit2, IDataset
    {
        private readonly List<DatasetBase> datasets = new List<DatasetBase>();

        internal Workspace(IWorkspaceFactory factory, string path, esriWorkspaceType type, IPropertySet properties = null)
        {
            WorkspaceFactory = factory;
            PathName = path;
            Type = type;
            ConnectionProperties = properties ?? new PropertySet();
        }

        public string PathName { get; }
        public esriWorkspaceType Type { get; }
        public IWorkspaceFactory WorkspaceFactory { get; }
        public IPropertySet ConnectionProperties { get; }

        internal IEnumerable<DatasetBase> All => datasets.Concat(datasets.OfType<FeatureDataset>().SelectMany(d => d.Classes));
        private IEnumerable<DatasetBase> OfType(esriDatasetType type) =>
            datasets.Where(d => type == esriDatasetType.esriDTAny || d.Type == type);

        public IEnumDataset get_Datasets(esriDatasetType datasetType) => new EnumDataset(OfType(datasetType));
        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) => new EnumDataset(OfType(datasetType));

        private T Find<T>(string name) where T : DatasetBase =>
            All.OfType<T>().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public virtual IFeatureClass OpenFeatureClass(string name) =>
            Find<FeatureClass>(name) ?? throw new COMException("The feature class was not found: " + name);
        public IFeatureDataset OpenFeatureDataset(string name) =>
            Find<FeatureDataset>(name) ?? throw new COMException("The feature dataset was not found: " + name);
        /// <summary>
        /// Only feature classes are looked up here, so a missing name throws the feature-class
        /// message; ArcObjects' OpenTable also opens standalone tables by name.
        /// </summary>
        public ITable OpenTable(string name) => (ITable)OpenFeatureClass(name);

        /// <summary>
        /// clsid, extClsid and configKeyword are ignored in this stub; ArcObjects uses them for the
        /// class's behaviour, its extension and its storage settings.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            if (Find<DatasetBase>(name) != null) throw new COMException("The dataset already exists: " + name);
            var fc = new FeatureClass(this, name, fields, featureType, shapeFieldName);
            datasets.Add(fc);
            return fc;
        }

        internal FeatureClass CreateFeatureClassIn(FeatureDataset parent, string name, IFields fields, esriFeatureType featureType, string shapeFieldName)
        {
            if (Find<DatasetBase>(name) != null) throw new COMException("The dataset already exists: " + name);
            var fc = new FeatureClass(this, name, fields, featureType, shapeFieldName) { Parent = parent };
            parent.Classes.Add(fc);
            return fc;
        }

        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            if (Find<DatasetBase>(name) != null) throw new COMException("The dataset already exists: " + name);
            var ds = new FeatureDataset(this, name, spatialReference);
            datasets.Add(ds);
            return ds;
        }

        public void DeleteByName(IDatasetName name)
        {
            var d = Find<DatasetBase>(name.Name) ?? throw new COMException("The dataset was not found: " + name.Name);
            Remove(d);
        }

        internal void Remove(DatasetBase d)
        {
            if (d.Parent != null) d.Parent.Classes.Remove((FeatureClass)d);
            else datasets.Remove(d);
        }

        /// <summary>A raster dataset is the file of that name in the workspace folder.</summary>
        public IRasterDataset OpenRasterDataset(string name)
        {
            var existing = Find<RasterDataset>(name);
            if (existing != null) return existing;
            if (!System.IO.File.Exists(System.IO.Path.Combine(PathName, name)))
                throw new COMException("The raster dataset was not found: " + name);
            var raster = new RasterDataset(this, name);
            datasets.Add(raster);
            return raster;
        }

        // ---- edit sessions ----
        private Dictionary<FeatureClass, List<Feature>> sessionStart;
        private readonly Stack<Dictionary<FeatureClass, List<Feature>>> undo = new Stack<Dictionary<FeatureClass, List<Feature>>>();
        private readonly Stack<Dictionary<FeatureClass, List<Feature>>> redo = new Stack<Dictionary<FeatureClass, List<Feature>>>();
        private Dictionary<FeatureClass, List<Feature>> operationStart;
        private bool undoRedo = true;

        private Dictionary<FeatureClass, List<Feature>> Snapshot() =>
            All.OfType<FeatureClass>().ToDictionary(c => c, c => c.Rows.Select(r => { var k = new Feature(c, r.OID); System.Array.Copy(r.Values, k.Values, Math.Min(r.Values.Length, k.Values.Length)); return k; }).ToList());

        private static void Restore(Dictionary<FeatureClass, List<Feature>> snapshot)
        {
            foreach (var kv in snapshot) kv.Key.Restore(kv.Value);
        }

        public void StartEditing(bool withUndoRedo)
        {
            if (sessionStart != null) throw new COMException("The workspace is already being edited.");
            sessionStart = Snapshot();
            undoRedo = withUndoRedo;
            undo.Clear(); redo.Clear();
        }

        public void StopEditing(bool saveEdits)
        {
            if (sessionStart == null) throw new COMException("The workspace is not being edited.");
            if (!saveEdits) Restore(sessionStart);
            sessionStart = null;
            undo.Clear(); redo.Clear();
        }

        public bool IsBeingEdited() => sessionStart != null;
        public void StartEditOperation() => operationStart = Snapshot();
        public bool IsInEditOperation => operationStart != null;
        public void StopEditOperation()
        {
            if (operationStart == null) return;
            if (undoRedo) { undo.Push(operationStart); redo.Clear(); }
            operationStart = null;
        }
        public void AbortEditOperation()
        {
            if (operationStart != null) Restore(operationStart);
            operationStart = null;
        }
        public void UndoEditOperation()
        {
            if (undo.Count == 0) return;
            redo.Push(Snapshot());
            Restore(undo.Pop());
        }
        public void RedoEditOperation()
        {
            if (redo.Count == 0) return;
            undo.Push(Snapshot());
            Restore(redo.Pop());
        }
        public void HasUndos(ref bool hasUndos) => hasUndos = undo.Count > 0;

        /// <summary>True when a row of the edit session differs from the session's start (added, deleted or changed).</summary>
        public void HasEdits(ref bool hasEdits)
        {
            if (sessionStart == null) { hasEdits = false; return; }
            var now = Snapshot();
            hasEdits = !sessionStart.All(kv => now.TryGetValue(kv.Key, out var rows) && rows.Count == kv.Value.Count
                && rows.Zip(kv.Value, (a, b) => a.OID == b.OID && a.Values.SequenceEqual(b.Values)).All(same => same));
        }
        public void HasRedos(ref bool hasRedos) => hasRedos = redo.Count > 0;
        public void EnableUndoRedo() => undoRedo = true;

        // ---- the workspace as a dataset ----
        string IDataset.Name => System.IO.Path.GetFileName(PathName);
        string IDataset.BrowseName { get => System.IO.Path.GetFileName(PathName); set { } }
        string IDataset.Category => Type.ToString();
        esriDatasetType IDataset.Type => esriDatasetType.esriDTContainer;
        IWorkspace IDataset.Workspace => this;
        IName IDataset.FullName => new WorkspaceName { PathName = PathName, Factory = WorkspaceFactory };
        IEnumDataset IDataset.Subsets => get_Datasets(esriDatasetType.esriDTAny);
        bool IDataset.CanDelete() => false;
        void IDataset.Delete() => throw new COMException("A workspace cannot be deleted.");
        bool IDataset.CanRename() => false;
        void IDataset.Rename(string name) => throw new COMException("A workspace cannot be renamed.");
    }

    public interface IWorkspaceName
    {
        string PathName { get; set; }
        string BrowseName { get; set; }
        string WorkspaceFactoryProgID { get; set; }
        IPropertySet ConnectionProperties { get; set; }
    }

    public class WorkspaceName : IWorkspaceName, IName
    {
        internal IWorkspaceFactory Factory;
        public string PathName { get; set; }
        public string BrowseName { get; set; }
        public string WorkspaceFactoryProgID { get; set; }
        public IPropertySet ConnectionProperties { get; set; }
        public string NameString { get => PathName; set => PathName = value; }
        public object Open() => Factory != null ? Factory.OpenFromFile(PathName, 0) : throw new COMException("No workspace factory for " + PathName);
    }
    public class WorkspaceNameClass : WorkspaceName { }

    public interface IWorkspaceFactory
    {
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        esriWorkspaceType WorkspaceType { get; }
    }
    public interface IWorkspaceFactory2 : IWorkspaceFactory { }

    public interface IWorkspaceFactoryLockControl
    {
        bool SchemaLockingEnabled { get; }
        void DisableSchemaLocking();
        void EnableSchemaLocking();
    }
}
