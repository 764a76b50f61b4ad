// Stand-in for the feature class names and the data converter of ESRI.ArcGIS.Geodatabase
// (FeatureClassName, FeatureDataConverter) and the feature-geometry enumerator: names hold what the
// code sets; converting data needs the engine and reports that it cannot run.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IFeatureClassName
    {
        esriFeatureType FeatureType { get; set; }
        string ShapeFieldName { get; set; }
        esriGeometryType ShapeType { get; set; }
    }

    public class FeatureClassName : IFeatureClassName, IDatasetName, IName
    {
        public esriFeatureType FeatureType { get; set; }
        public string ShapeFieldName { get; set; }
        public esriGeometryType ShapeType { get; set; }
        public string Name { get; set; }
        public esriDatasetType Type => esriDatasetType.esriDTFeatureClass;
        public IWorkspaceName WorkspaceName { get; set; }
        public IEnumDatasetName SubsetNames => null;
        public string NameString { get => Name; set => Name = value; }
        /// <summary>
        /// Opening always throws a COMException in this stub, whereas ArcGIS's
        /// FeatureClassName.Open opens and returns the named feature class.
        /// </summary>
        public object Open() => throw new COMException("Opening a feature class by name needs the ArcGIS engine, which the stand-in does not have.");
    }

    public class FeatureClassNameClass : FeatureClassName { }

    public interface IFeatureDataConverter
    {
        IEnumInvalidObject ConvertFeatureClass(IFeatureClassName inputDatasetName, IQueryFilter inputQueryFilter, IFeatureDatasetName outputFDatasetName,
            IFeatureClassName outputFClassName, IGeometryDef outputGeometryDef, IFields outputFields, string configKeyword, int flushInterval, int parentHWnd);
    }

    public interface IFeatureDatasetName { }

    public interface IEnumInvalidObject { }

    public class FeatureDataConverter : IFeatureDataConverter
    {
        public IEnumInvalidObject ConvertFeatureClass(IFeatureClassName inputDatasetName, IQueryFilter inputQueryFilter, IFeatureDatasetName outputFDatasetName,
            IFeatureClassName outputFClassName, IGeometryDef outputGeometryDef, IFields outputFields, string configKeyword, int flushInterval, int parentHWnd)
            => throw new COMException("Converting feature classes needs the ArcGIS engine, which the stand-in does not have.");
    }

    public class FeatureDataConverterClass : FeatureDataConverter { }

    public interface IEnumGeometryBind
    {
        void BindGeometrySource(IQueryFilter outputFilter, object source);
    }

    /// <summary>Enumerates the shapes of the features in a selection set.</summary>
    public class EnumFeatureGeometry : IEnumGeometryBind, IEnumGeometry
    {
        private readonly List<IGeometry> shapes = new List<IGeometry>();
        private int cursor;

        public void BindGeometrySource(IQueryFilter outputFilter, object source)
        {
            shapes.Clear();
            cursor = 0;
            if (source is ISelectionSet set)
            {
                ICursor rows;
                set.Search(outputFilter, false, out rows);
                for (var row = rows?.NextRow(); row != null; row = rows.NextRow())
                    if (row is IFeature feature && feature.Shape != null) shapes.Add(feature.Shape);
            }
        }

        public int Count => shapes.Count;
        public void Reset() => cursor = 0;
        public IGeometry Next() => cursor < shapes.Count ? shapes[cursor++] : null;
    }

    public class EnumFeatureGeometryClass : EnumFeatureGeometry { }
}
