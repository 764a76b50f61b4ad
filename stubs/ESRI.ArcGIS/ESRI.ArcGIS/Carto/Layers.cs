// Stand-in for the layers of ESRI.ArcGIS.Carto (feature, group, raster, CAD annotation and web service
// layers): they keep their data source, name, visibility and selection; a feature layer is also the
// table of its feature class. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Valid { get; }
        IEnvelope AreaOfInterest { get; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
        ISpatialReference SpatialReference { set; }
        bool Cached { get; set; }
    }

    public interface ILayer2 : ILayer { }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        bool Selectable { get; set; }
        string DataSourceType { get; set; }
        IFeatureCursor Search(IQueryFilter queryFilter, bool recycling);
        string DisplayField { get; set; }
    }

    public interface IFeatureLayer2 : IFeatureLayer { }
    public interface IGeoFeatureLayer : IFeatureLayer
    {
        object Renderer { get; set; }
        bool DisplayAnnotation { get; set; }
        IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; }
    }

    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne);
        void Add(IFeature feature);
        void Clear();
    }

    public interface IDataLayer
    {
        IName DataSourceName { get; set; }
    }

    public interface ICompositeLayer
    {
        int Count { get; }
        ILayer get_Layer(int index);
    }

    public interface IGroupLayer : ILayer
    {
        void Add(ILayer layer);
        void Delete(ILayer layer);
        void Clear();
        bool Expanded { get; set; }
    }

    public interface IRasterLayer : ILayer
    {
        void CreateFromDataset(IRasterDataset rasterDataset);
        void CreateFromFilePath(string path);
        void CreateFromRaster(IRaster raster);
        IRaster Raster { get; }
        string FilePath { get; }
        int RowCount { get; }
        int ColumnCount { get; }
    }

    public interface ICadLayer : ILayer { }

    public abstract class LayerBase : ILayer, IGeoDataset
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public virtual bool Valid => true;
        public virtual IEnvelope AreaOfInterest => Extent;
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public bool Cached { get; set; }
        private ISpatialReference spatialReference;
        public virtual ISpatialReference SpatialReference { get => spatialReference; set => spatialReference = value; }
        public virtual IEnvelope Extent => null;
    }

    /// <summary>Also a table, as in the engine: the ITable members hand on to the feature class.</summary>
    public class FeatureLayer : LayerBase, IFeatureLayer2, IGeoFeatureLayer, IFeatureSelection, IDataLayer, ILayer2, ITable
    {
        private IFeatureClass featureClass;
        public string DisplayField { get; set; }
        public IFeatureClass FeatureClass
        {
            get => featureClass;
            set { featureClass = value; if (Name == null && value != null) Name = value.AliasName; }
        }
        public bool Selectable { get; set; } = true;
        public string DataSourceType { get; set; }
        /// <summary>A simple renderer until another is set, as a new layer has.</summary>
        public object Renderer { get; set; } = new SimpleRenderer();
        public bool DisplayAnnotation { get; set; }
        public IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; } = new AnnotateLayerPropertiesCollection();
        public IName DataSourceName { get; set; }
        public override bool Valid => featureClass != null;
        public override IEnvelope Extent => (featureClass as IGeoDataset)?.Extent;
        public override ISpatialReference SpatialReference
        {
            get => base.SpatialReference ?? (featureClass as IGeoDataset)?.SpatialReference;
            set => base.SpatialReference = value;
        }

        public IFeatureCursor Search(IQueryFilter queryFilter, bool recycling)
        {
            if (featureClass == null) throw new InvalidOperationException("The layer has no feature class.");
            return featureClass.Search(queryFilter, recycling);
        }

        public ISelectionSet SelectionSet { get; set; } = new SelectionSet(null, Enumerable.Empty<int>());

        public void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne)
        {
            var found = new List<int>();
            var cursor = Search(filter, false);
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
            {
                found.Add(f.OID);
                if (justOne) break;
            }
            var old = ((SelectionSet)SelectionSet).Ids;
            IEnumerable<int> ids;
            switch (method)
            {
                case esriSelectionResultEnum.esriSelectionResultAdd: ids = old.Union(found); break;
                case esriSelectionResultEnum.esriSelectionResultSubtract: ids = old.Except(found); break;
                case esriSelectionResultEnum.esriSelectionResultAnd: ids = old.Intersect(found); break;
                case esriSelectionResultEnum.esriSelectionResultXOR: ids = old.Except(found).Union(found.Except(old)); break;
                default: ids = found; break;
            }
            SelectionSet = new SelectionSet(featureClass, ids);
        }

        private ITable Table => (ITable)featureClass ?? throw new InvalidOperationException("The layer has no feature class.");
        string IObjectClass.AliasName => Table.AliasName;
        int IObjectClass.ObjectClassID => Table.ObjectClassID;
        string IObjectClass.OIDFieldName => Table.OIDFieldName;
        bool IObjectClass.HasOID => Table.HasOID;
        IFields IObjectClass.Fields => Table.Fields;
        int IObjectClass.FindField(string name) => Table.FindField(name);
        int ITable.RowCount(IQueryFilter filter) => Table.RowCount(filter);
        ICursor ITable.Search(IQueryFilter filter, bool recycling) => Table.Search(filter, recycling);
        void ITable.DeleteSearchedRows(IQueryFilter filter) => Table.DeleteSearchedRows(filter);
        IRow ITable.CreateRow() => Table.CreateRow();
        IRow ITable.GetRow(int oid) => Table.GetRow(oid);
        void ITable.AddField(IField field) => Table.AddField(field);
        void ITable.DeleteField(IField field) => Table.DeleteField(field);

        public void Add(IFeature feature) => SelectionSet = new SelectionSet(featureClass, ((SelectionSet)SelectionSet).Ids.Concat(new[] { feature.OID }));
        public void Clear() => SelectionSet = new SelectionSet(featureClass, Enumerable.Empty<int>());
    }
    public class FeatureLayerClass : FeatureLayer { }

    public class CadAnnotationLayer : FeatureLayer, ICadLayer { }
    public class CadAnnotationLayerClass : CadAnnotationLayer { }

    public class GroupLayer : LayerBase, IGroupLayer, ICompositeLayer
    {
        private readonly List<ILayer> layers = new List<ILayer>();
        public void Add(ILayer layer) => layers.Add(layer);
        public void Insert(int index, ILayer layer) => layers.Insert(System.Math.Min(System.Math.Max(index, 0), layers.Count), layer);
        public void Delete(ILayer layer) => layers.Remove(layer);
        public void Clear() => layers.Clear();
        public bool Expanded { get; set; }
        public int Count => layers.Count;
        public ILayer get_Layer(int index) => layers[index];
        public override IEnvelope Extent
        {
            get
            {
                IEnvelope full = null;
                foreach (var a in layers.Select(l => l.AreaOfInterest).Where(a => a != null && !a.IsEmpty))
                {
                    if (full == null) full = ViewBase.Copy(a); else full.Union(a);
                }
                return full;
            }
        }
    }
    public class GroupLayerClass : GroupLayer { }

    public class RasterLayer : LayerBase, IRasterLayer
    {
        public IRaster Raster { get; private set; }
        public string FilePath { get; private set; }
        public int RowCount => Raster?.Height ?? 0;
        public int ColumnCount => Raster?.Width ?? 0;
        public override bool Valid => Raster != null;
        public override IEnvelope Extent => (Raster as IGeoDataset)?.Extent;
        public override ISpatialReference SpatialReference
        {
            get => base.SpatialReference ?? (Raster as IGeoDataset)?.SpatialReference;
            set => base.SpatialReference = value;
        }

        public void CreateFromDataset(IRasterDataset rasterDataset)
        {
            Raster = rasterDataset.CreateDefaultRaster();
            FilePath = (rasterDataset as IDataset)?.Workspace?.PathName;
            Name = (rasterDataset as IDataset)?.Name;
        }

        public void CreateFromFilePath(string path)
        {
            var ws = new DataSourcesRaster.RasterWorkspaceFactoryClass().OpenFromFile(System.IO.Path.GetDirectoryName(path), 0) as IRasterWorkspace;
            CreateFromDataset(ws.OpenRasterDataset(System.IO.Path.GetFileName(path)));
            FilePath = path;
        }

        public void CreateFromRaster(IRaster raster) => Raster = raster;
    }
    public partial class RasterLayerClass : RasterLayer { }

    /// <summary>Web service layers: there is no GIS server client here, so connecting fails.</summary>
    public abstract class ServiceLayerBase : LayerBase
    {
        protected static Exception NoClient() =>
            new System.Runtime.InteropServices.COMException("The GIS server client is not available in the stand-in.");
    }

    public interface IWMTSLayer : ILayer { bool Connect(IName name); }
    public class WMTSLayer : ServiceLayerBase, IWMTSLayer { public bool Connect(IName name) => throw NoClient(); }
    public class WMTSLayerClass : WMTSLayer { }

    public interface IWMSMapLayer : ILayer { }
    public interface IWMSGroupLayer : ILayer { }
    public class WMSMapLayer : ServiceLayerBase, IWMSMapLayer, ICompositeLayer
    {
        /// <summary>
        /// This stub never has sublayers; the ArcObjects WMS layer lists the service's layers once
        /// connected.
        /// </summary>
        public int Count => 0;
        public ILayer get_Layer(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    }
    public class WMSMapLayerClass : WMSMapLayer { }

    public interface IWCSLayer : ILayer { }
    public class WCSLayer : ServiceLayerBase, IWCSLayer { }
    public class WCSLayerClass : WCSLayer { }

    public interface IImageServerLayer : ILayer { bool Initialize(string url); IRaster Raster { get; } }
    public class ImageServerLayer : ServiceLayerBase, IImageServerLayer
    {
        public bool Initialize(string url) => throw NoClient();
        /// <summary>
        /// Always null in this stub, since Initialize throws; ArcObjects gives the service's raster
        /// once the layer is initialized.
        /// </summary>
        public IRaster Raster => null;
    }
    public class ImageServerLayerClass : ImageServerLayer { }

    public interface IMapServer
    {
        string DefaultMapName { get; }
    }

    public interface IMapServerLayer : ILayer { void ServerConnect(object serverObjectName, string mapName); }
    public class MapServerLayer : ServiceLayerBase, IMapServerLayer
    {
        public void ServerConnect(object serverObjectName, string mapName) => throw NoClient();
    }
    public class MapServerLayerClass : MapServerLayer { }

    public interface ILayerFactory
    {
        bool get_CanCreate(IName name);
        IEnumLayer Create(IName name);
    }

    public class EngineWMSMapLayerFactory : ILayerFactory
    {
        /// <summary>
        /// Always false in this stub, including for WCSLayerFactory, which inherits it, so a caller
        /// that asks first never reaches Create; the ArcObjects factories accept names of their own
        /// service type.
        /// </summary>
        public bool get_CanCreate(IName name) => false;
        public IEnumLayer Create(IName name) => throw new System.Runtime.InteropServices.COMException("The GIS server client is not available in the stand-in.");
    }
    public class EngineWMSMapLayerFactoryClass : EngineWMSMapLayerFactory { }
    public class WCSLayerFactory : EngineWMSMapLayerFactory { }
    public class WCSLayerFactoryClass : WCSLayerFactory { }
}
