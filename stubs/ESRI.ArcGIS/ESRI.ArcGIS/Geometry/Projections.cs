// Stand-in for the projection parts of ESRI.ArcGIS.Geometry: projections, parameters and units made by
// the spatial reference factory, a projected coordinate system defined from them, the geometry
// environment and the Z/M awareness of geometries. There is no projection engine.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriSRProjectionType
    {
        esriSRProjection_GaussKruger = 43005
    }

    public enum esriSRUnitType
    {
        esriSRUnit_Meter = 9001
    }

    public enum esriSRParameterType
    {
        esriSRParameter_FalseEasting = 100001,
        esriSRParameter_FalseNorthing = 100002,
        esriSRParameter_ScaleFactor = 100003,
        esriSRParameter_Azimuth = 100004,
        esriSRParameter_CentralMeridian = 100010,
        esriSRParameter_LatitudeOfOrigin = 100021,
        esriSRParameter_StandardParallel1 = 100025,
        esriSRParameter_StandardParallel2 = 100026,
        esriSRParameter_XAxisTranslation = 100031,
        esriSRParameter_YAxisTranslation = 100032,
        esriSRParameter_ZAxisTranslation = 100033,
        esriSRParameter_XAxisRotation = 100034,
        esriSRParameter_YAxisRotation = 100035,
        esriSRParameter_ZAxisRotation = 100036,
        esriSRParameter_ScaleDifference = 100037
    }

    public interface IParameter
    {
        string Name { get; }
        int FactoryCode { get; }
        double Value { get; set; }
    }

    public class Parameter : IParameter
    {
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public double Value { get; set; }
    }

    public interface IProjection
    {
        string Name { get; }
        int FactoryCode { get; }
    }

    public class Projection : IProjection
    {
        public string Name { get; set; }
        public int FactoryCode { get; set; }
    }

    public class ProjectionClass : Projection { }

    public class LinearUnitClass : LinearUnit { }

    public interface IProjectedCoordinateSystemEdit
    {
        void Define(ref object name, ref object alias, ref object abbreviation, ref object remarks, ref object usage,
            ref object geographicCoordinateSystem, ref object projectedUnit, ref object projection, ref object parameters);
    }

    public interface IZAware
    {
        bool ZAware { get; set; }
    }

    public interface IMAware
    {
        bool MAware { get; set; }
    }

    public interface IGeometryBridge
    {
        IGeometry CreateGeometryFromEnumerator(IEnumGeometry enumGeometry);
    }

    /// <summary>Geometries from an enumerator are joined by their own union.</summary>
    public class GeometryEnvironment : IGeometryBridge
    {
        public IGeometry CreateGeometryFromEnumerator(IEnumGeometry enumGeometry)
        {
            enumGeometry.Reset();
            IGeometry result = null;
            for (var g = enumGeometry.Next(); g != null; g = enumGeometry.Next())
                result = result == null ? g : ((ITopologicalOperator)result).Union(g);
            return result;
        }
    }

    public class GeometryEnvironmentClass : GeometryEnvironment { }
}
