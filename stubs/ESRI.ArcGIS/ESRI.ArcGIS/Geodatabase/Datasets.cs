// Stand-in for datasets of ESRI.ArcGIS.Geodatabase: feature classes keep their fields and rows in
// memory, feature datasets keep their classes, raster datasets name a file whose size, GeoTIFF
// placement (pixel scale and tie point), coordinate system (the EPSG code of its GeoKeys) and cells
// LibTiff.NET reads; other raster formats are refused.
// The raster interfaces of ESRI.ArcGIS.DataSourcesRaster (IRasterProps, IRaster2) stand at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesRaster;
using BitMiracle.LibTiff.Classic;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        string Category { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        IEnumDataset Subsets { get; }
        bool CanDelete();
        void Delete();
        bool CanRename();
        void Rename(string name);
    }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IEnumDataset
    {
        void Reset();
        IDataset Next();
    }

    public interface IDatasetName
    {
        string Name { get; set; }
        esriDatasetType Type { get; }
        IWorkspaceName WorkspaceName { get; set; }
        IEnumDatasetName SubsetNames { get; }
    }

    public interface IEnumDatasetName
    {
        void Reset();
        IDatasetName Next();
    }

    public class EnumDataset : IEnumDataset, IEnumDatasetName
    {
        private readonly List<DatasetBase> items;
        private int cursor;
        public EnumDataset(IEnumerable<DatasetBase> items) { this.items = items.ToList(); }
        public void Reset() => cursor = 0;
        public IDataset Next() => cursor < items.Count ? items[cursor++] : null;
        /// <summary>
        /// Names made here leave WorkspaceName null, as do those from DatasetBase.FullName, where
        /// ArcObjects dataset names carry the name of their workspace.
        /// </summary>
        IDatasetName IEnumDatasetName.Next() => cursor < items.Count ? new DatasetName(items[cursor++]) : null;
    }

    public class DatasetName : IDatasetName, IName
    {
        private readonly DatasetBase dataset;
        public DatasetName(DatasetBase dataset) { this.dataset = dataset; Name = dataset.Name; }
        public string Name { get; set; }
        public esriDatasetType Type => dataset.Type;
        public IWorkspaceName WorkspaceName { get; set; }
        public IEnumDatasetName SubsetNames => (IEnumDatasetName)dataset.Subsets;
        public string NameString { get => Name; set => Name = value; }
        public object Open() => dataset;
    }

    public abstract class DatasetBase : IDataset, IGeoDataset
    {
        internal Workspace Owner;
        internal FeatureDataset Parent;
        protected DatasetBase(Workspace owner, string name) { Owner = owner; Name = name; BrowseName = name; }

        public string Name { get; private set; }
        public string BrowseName { get; set; }
        /// <summary>
        /// Gives the enum member's name, such as esriDTFeatureClass, where ArcObjects gives a
        /// readable category such as Shapefile Feature Class or File Geodatabase Feature Class.
        /// </summary>
        public virtual string Category => Type.ToString();
        public abstract esriDatasetType Type { get; }
        public IWorkspace Workspace => Owner;
        public IName FullName => new DatasetName(this);
        public virtual IEnumDataset Subsets => new EnumDataset(Enumerable.Empty<DatasetBase>());
        public bool CanDelete() => true;
        public void Delete() => Owner.Remove(this);
        public bool CanRename() => true;
        public void Rename(string name) => Name = name;
        public virtual ISpatialReference SpatialReference { get; internal set; }
        public virtual IEnvelope Extent => null;
    }

    public interface IObjectClass
    {
        string AliasName { get; }
        int ObjectClassID { get; }
        string OIDFieldName { get; }
        bool HasOID { get; }
        IFields Fields { get; }
        int FindField(string name);
    }

    public interface ITable : IObjectClass
    {
        int RowCount(IQueryFilter filter);
        ICursor Search(IQueryFilter filter, bool recycling);
        void DeleteSearchedRows(IQueryFilter filter);
        IRow CreateRow();
        IRow GetRow(int oid);
        void AddField(IField field);
        void DeleteField(IField field);
    }

    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        string ShapeFieldName { get; }
        esriFeatureType FeatureType { get; }
        IFeatureDataset FeatureDataset { get; }
        int FeatureClassID { get; }
        int FeatureCount(IQueryFilter filter);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        IFeatureCursor Update(IQueryFilter filter, bool recycling);
        IFeatureCursor Insert(bool useBuffering);
        IFeature CreateFeature();
        IFeatureBuffer CreateFeatureBuffer();
        IFeature GetFeature(int oid);
        IFeatureCursor GetFeatures(object fids, bool recycling);
        void AddField(IField field);
        void DeleteField(IField field);
    }

    public class FeatureClass : DatasetBase, IFeatureClass, ITable
    {
        private readonly List<Feature> rows = new List<Feature>();
        private readonly Fields fields;
        private int nextOid = 1;
        private static int classIds;

        internal FeatureClass(Workspace owner, string name, IFields fields, esriFeatureType featureType, string shapeFieldName)
            : base(owner, name)
        {
            this.fields = new Fields(Enumerable.Range(0, fields.FieldCount).Select(fields.get_Field));
            FeatureType = featureType;
            int shape = this.fields.All.ToList().FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry);
            ShapeFieldName = shape >= 0 ? this.fields.get_Field(shape).Name : shapeFieldName;
            var oid = this.fields.All.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeOID);
            OIDFieldName = oid?.Name;
            // IDs count up from 1 over every class made in the process, whatever its workspace.
            // ArcObjects takes them from the geodatabase that registers the class and gives -1 for
            // a class outside one, such as a shapefile.
            ObjectClassID = ++classIds;
            var def = shape >= 0 ? this.fields.get_Field(shape).GeometryDef : null;
            ShapeType = def?.GeometryType ?? esriGeometryType.esriGeometryNull;
            SpatialReference = def?.SpatialReference;
        }

        public override esriDatasetType Type => esriDatasetType.esriDTFeatureClass;
        public string AliasName => Name;
        public int ObjectClassID { get; }
        public int FeatureClassID => ObjectClassID;
        public string OIDFieldName { get; }
        public bool HasOID => OIDFieldName != null;
        public IFields Fields => fields;
        public int FindField(string name) => fields.FindField(name);
        public esriGeometryType ShapeType { get; }
        public string ShapeFieldName { get; }
        public esriFeatureType FeatureType { get; }
        public IFeatureDataset FeatureDataset => Parent;
        internal int ShapeIndex => fields.FindField(ShapeFieldName ?? "");

        public override IEnvelope Extent
        {
            get
            {
                var env = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var r in rows) if (r.Shape != null && !r.Shape.IsEmpty) env.Union(r.Shape.Envelope);
                return env;
            }
        }

        private IEnumerable<Feature> Select(IQueryFilter filter)
        {
            IEnumerable<Feature> found = WhereClause.Filter(fields, rows, filter?.WhereClause);
            if (filter is SpatialFilter spatial) found = found.Where(r => spatial.Matches(r.Shape));
            return found;
        }

        public int FeatureCount(IQueryFilter filter) => Select(filter).Count();
        public int RowCount(IQueryFilter filter) => FeatureCount(filter);
        /// <summary>
        /// All three cursors ignore the recycling flag here, while an ArcObjects recycling cursor
        /// hands back one reused row object on each call.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling) => new FeatureCursor(this, Select(filter));
        ICursor ITable.Search(IQueryFilter filter, bool recycling) => new FeatureCursor(this, Select(filter));
        public IFeatureCursor Update(IQueryFilter filter, bool recycling) => new FeatureCursor(this, Select(filter));
        public IFeatureCursor Insert(bool useBuffering) => new FeatureCursor(this, Enumerable.Empty<Feature>());
        public void DeleteSearchedRows(IQueryFilter filter)
        {
            foreach (var r in Select(filter).ToList()) DeleteRow(r);
        }

        public IFeature CreateFeature() => new Feature(this, nextOid++);
        public IRow CreateRow() => CreateFeature();
        public IFeatureBuffer CreateFeatureBuffer() => new FeatureBuffer(this);
        /// <summary>The features of the given object ids (an int array), in that order; unknown ids are skipped.</summary>
        public IFeatureCursor GetFeatures(object fids, bool recycling) =>
            new FeatureCursor(this, ((System.Collections.Generic.IEnumerable<int>)fids).Select(id => rows.FirstOrDefault(r => r.OID == id)).Where(r => r != null).ToList());
        public IFeature GetFeature(int oid) => rows.FirstOrDefault(r => r.OID == oid)
            ?? throw new System.Runtime.InteropServices.COMException("No feature with object id " + oid);
        public IRow GetRow(int oid) => GetFeature(oid);

        public void AddField(IField field)
        {
            fields.AddField(field);
            foreach (var r in rows) System.Array.Resize(ref r.Values, fields.FieldCount);
        }

        public void DeleteField(IField field)
        {
            int i = fields.FindField(field.Name);
            if (i < 0) return;
            fields.DeleteField(fields.get_Field(i));
            foreach (var r in rows) r.Values = r.Values.Where((v, k) => k != i).ToArray();
        }

        internal void StoreRow(Feature row)
        {
            if (!rows.Contains(row)) rows.Add(row);
        }

        internal object InsertBuffer(Feature buffer)
        {
            var row = new Feature(this, nextOid++);
            int oidIndex = fields.FindField(OIDFieldName ?? "");
            for (int i = 0; i < row.Values.Length && i < buffer.Values.Length; i++)
                if (i != oidIndex) row.Values[i] = buffer.Values[i];
            StoreRow(row);
            return row.OID;
        }

        internal void DeleteRow(Feature row) => rows.Remove(row);
        internal IReadOnlyList<Feature> Rows => rows;
        internal void Restore(IEnumerable<Feature> snapshot)
        {
            rows.Clear();
            rows.AddRange(snapshot);
        }
    }

    public interface IFeatureClassContainer
    {
        int ClassCount { get; }
        IFeatureClass get_Class(int index);
        IFeatureClass get_ClassByName(string name);
    }

    public interface IFeatureDataset : IDataset, IGeoDataset { }

    public class FeatureDataset : DatasetBase, IFeatureDataset, IFeatureClassContainer
    {
        internal readonly List<FeatureClass> Classes = new List<FeatureClass>();
        internal FeatureDataset(Workspace owner, string name, ISpatialReference sr) : base(owner, name) { SpatialReference = sr; }
        public override esriDatasetType Type => esriDatasetType.esriDTFeatureDataset;
        public override IEnumDataset Subsets => new EnumDataset(Classes);
        public int ClassCount => Classes.Count;
        public IFeatureClass get_Class(int index) => Classes[index];
        public IFeatureClass get_ClassByName(string name) => Classes.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public interface IRaster
    {
        int Width { get; }
        int Height { get; }
    }

    public interface IPnt
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public class Pnt : IPnt
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
    public class PntClass : Pnt { }

    public interface IRasterDataset
    {
        IRaster CreateDefaultRaster();
        string Format { get; }
    }

    /// <summary>A raster dataset names its file in the workspace folder.</summary>
    public class RasterDataset : DatasetBase, IRasterDataset
    {
        internal RasterDataset(Workspace owner, string name) : base(owner, name) { }
        public override esriDatasetType Type => esriDatasetType.esriDTRasterDataset;
        /// <summary>
        /// The upper-cased file extension, so a .tif file gives TIF, where ArcObjects gives its own
        /// format names, TIFF for such a file.
        /// </summary>
        public string Format => System.IO.Path.GetExtension(Name).TrimStart('.').ToUpperInvariant();
        public IRaster CreateDefaultRaster() => new Raster(this);
    }

    /// <summary>A TIFF read through LibTiff.NET: its size, the cell size and extent from the GeoTIFF pixel
    /// scale and tie point (pixel units without them), the dataset's spatial reference from the GeoKey
    /// directory, and band values from strips, GDAL's no-data value giving null.</summary>
    public class Raster : IRaster2, IRasterProps, IGeoDataset
    {
        private readonly RasterDataset dataset;
        private readonly string path;
        private readonly double cellX = 1, cellY = 1;
        private double[] line;
        private int lineRow = -1;

        internal Raster(RasterDataset dataset)
        {
            this.dataset = dataset;
            path = System.IO.Path.Combine(dataset.Owner.PathName, dataset.Name);
            using (var tif = Open())
            {
                Width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                Height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                var scale = tif.GetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG)?[1].ToDoubleArray();
                var tie = tif.GetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG)?[1].ToDoubleArray();
                dataset.SpatialReference = SpatialReferenceOf(tif.GetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG)?[1].ToShortArray());
                double left = 0, top = Height;
                if (scale != null && tie != null)
                {
                    cellX = scale[0]; cellY = scale[1];
                    left = tie[3] - tie[0] * cellX; top = tie[4] + tie[1] * cellY;
                }
                Extent = new EnvelopeClass(left, top - Height * cellY, left + Width * cellX, top) { SpatialReference = SpatialReference };
                var noData = tif.GetField(TiffTag.GDAL_NODATA)?[1].ToString().Trim('\0', ' ');
                if (double.TryParse(noData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n)) NoDataValue = n;
            }
        }

        public int Width { get; }
        public int Height { get; }
        public IEnvelope Extent { get; }
        public IPnt MeanCellSize() => new Pnt { X = cellX, Y = cellY };
        /// <summary>
        /// One double, or null when there is no GDAL no-data tag. ArcObjects'
        /// IRasterProps.NoDataValue on a raster gives an array with one value per band, so code
        /// that casts it to an array fails on this stub.
        /// </summary>
        public object NoDataValue { get; }
        public ISpatialReference SpatialReference => dataset?.SpatialReference;

        /// <summary>The value of the band at the cell, null where it holds the no-data value.</summary>
        public object GetPixelValue(int band, int column, int row)
        {
            if (column < 0 || column >= Width || row < 0 || row >= Height) throw new ArgumentOutOfRangeException(nameof(column));
            if (row != lineRow) { line = ReadRow(row); lineRow = row; }
            double v = line[column * (line.Length / Width) + band];
            // The value is always a boxed double, where ArcObjects returns it in the raster's
            // pixel type, so unboxing it here as float or byte throws InvalidCastException.
            return NoDataValue is double n && v == n ? null : (object)v;
        }

        /// <summary>The system the GeoKeys name by EPSG code (ProjectedCSTypeGeoKey 3072 before GeographicTypeGeoKey
        /// 2048), made by the spatial reference factory; null where they name none or a code the factory does not know.</summary>
        private static ISpatialReference SpatialReferenceOf(short[] keys)
        {
            // Only keys whose value is the code itself are used. A user-defined system, or one
            // given through other keys, therefore yields null here, where ArcObjects builds such a
            // system from the GeoTIFF's parameters.
            int projected = 0, geographic = 0;
            // A header of four shorts, then per key: id, location (0: the value is the code itself), count, value.
            for (int i = 4; keys != null && i + 3 < keys.Length; i += 4)
            {
                if (keys[i + 1] != 0) continue;
                if (keys[i] == 3072) projected = (ushort)keys[i + 3];
                if (keys[i] == 2048) geographic = (ushort)keys[i + 3];
            }
            var factory = new SpatialReferenceEnvironment();
            try
            {
                // 32767 is "user-defined": no code; a projected file's geographic key names only its datum.
                if (projected > 0) return projected == 32767 ? null : factory.CreateProjectedCoordinateSystem(projected);
                if (geographic > 0) return factory.CreateGeographicCoordinateSystem(geographic);
            }
            catch (ArgumentException) { }
            return null;
        }

        private Tiff Open()
        {
            return Tiff.Open(path, "r") ?? throw new System.Runtime.InteropServices.COMException("No raster reader for this format is available in the ArcGIS stand-in (only TIFF): " + path);
        }

        /// <summary>Every sample of a row of a strip TIFF with interleaved bands, as numbers.</summary>
        private double[] ReadRow(int row)
        {
            using (var tif = Open())
            {
                // A tiled TIFF throws here, where ArcObjects reads tiled and stripped TIFFs alike.
                if (tif.IsTiled()) throw new System.Runtime.InteropServices.COMException("Tiled TIFF cells cannot be read by the ArcGIS stand-in: " + path);
                int bytes = tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt() / 8;
                var format = (SampleFormat)(tif.GetField(TiffTag.SAMPLEFORMAT)?[0].ToInt() ?? 1);
                var buffer = new byte[tif.ScanlineSize()];
                tif.ReadScanline(buffer, row);
                var values = new double[buffer.Length / bytes];
                for (int i = 0, at = 0; i < values.Length; i++, at += bytes)
                    values[i] = format == SampleFormat.IEEEFP ? (bytes == 4 ? BitConverter.ToSingle(buffer, at) : BitConverter.ToDouble(buffer, at))
                        : format == SampleFormat.INT ? (bytes == 1 ? (sbyte)buffer[at] : bytes == 2 ? BitConverter.ToInt16(buffer, at) : BitConverter.ToInt32(buffer, at))
                        : (bytes == 1 ? buffer[at] : bytes == 2 ? BitConverter.ToUInt16(buffer, at) : BitConverter.ToUInt32(buffer, at));
                return values;
            }
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;

    public interface IRasterProps
    {
        int Width { get; }
        int Height { get; }
        IEnvelope Extent { get; }
        IPnt MeanCellSize();
        object NoDataValue { get; }
    }

    public interface IRaster2 : IRaster
    {
        object GetPixelValue(int band, int column, int row);
    }
}
