// Stand-in for the projection parts of ESRI.ArcGIS.Geometry: projections, parameters and units made by
// the spatial reference factory, a projected coordinate system defined from them, the geometry
// environment and the Z/M awareness of geometries. Geometries are projected through ProjNET between
// geographic systems on known ellipsoids and the transverse Mercator (Gauss-Krüger, UTM) systems on
// them, without datum shifts; any other pair is refused.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Only Gauss-Krüger is listed, whereas ArcObjects defines a member for each projection it
    /// supports.
    /// </summary>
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

    /// <summary>Re-expresses coordinates between two spatial references through ProjNET.</summary>
    internal static class ProjectionEngine
    {
        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        /// <summary>The ellipsoids (semi-major axis, inverse flattening) of the geographic systems the parts name, by code and by name.</summary>
        private static readonly (int Code, string Name, double A, double InvF)[] Ellipsoids =
        {
            (4326, "WGS_1984", 6378137, 298.257223563),
            (4490, "2000", 6378137, 298.257222101),
            (4214, "Beijing_1954", 6378245, 298.3),
            (4610, "Xian_1980", 6378140, 298.257)
        };

        /// <summary>Null when both systems are the same, else the conversion of an (x, y) pair.</summary>
        public static Func<double, double, (double X, double Y)> Between(ISpatialReference from, ISpatialReference to)
        {
            if (ReferenceEquals(from, to) || (from.FactoryCode != 0 && from.FactoryCode == to.FactoryCode) || (from.FactoryCode == 0 && to.FactoryCode == 0 && from.Name == to.Name))
                return null;
            CoordinateSystem a = System(from), b = System(to);
            // Any pair outside these systems throws here, whereas ArcObjects projects between the
            // coordinate systems it defines.
            if (a == null || b == null)
                throw new COMException($"The ArcGIS stand-in cannot project from {from.Name} to {to.Name}: only geographic systems and Gauss-Krüger or UTM systems on them are known.");
            // Through longitude and latitude, kept as they are from one ellipsoid to the other: the engine's
            // Project applies no datum shift, where ProjNET would convert through geocentric coordinates.
            var factory = new CoordinateTransformationFactory();
            MathTransform toLonLat = factory.CreateFromCoordinateSystems(a, LonLat(a)).MathTransform, fromLonLat = factory.CreateFromCoordinateSystems(LonLat(b), b).MathTransform;
            return (x, y) => { var p = toLonLat.Transform(x, y); return fromLonLat.Transform(p.x, p.y); };
        }

        private static CoordinateSystem LonLat(CoordinateSystem c) => (c as ProjNet.CoordinateSystems.ProjectedCoordinateSystem)?.GeographicCoordinateSystem ?? c;

        private static CoordinateSystem System(ISpatialReference sr)
        {
            if (sr is IGeographicCoordinateSystem g) return Geographic(g);
            if (!(sr is ProjectedCoordinateSystem p) || p.Method == null
                || !(p.Method.IndexOf("Gauss", StringComparison.OrdinalIgnoreCase) >= 0 || p.Method.IndexOf("Transverse_Mercator", StringComparison.OrdinalIgnoreCase) >= 0))
                return null;
            var gcs = p.GeographicCoordinateSystem == null ? null : Geographic(p.GeographicCoordinateSystem);
            if (gcs == null) return null;
            // Latitude of origin and false northing are fixed at 0 whatever the projected system
            // defines, whereas ArcObjects projects with the values set on it. Only the central
            // meridian, scale factor, false easting and unit are taken from it.
            var parameters = new List<ProjectionParameter>
            {
                new ProjectionParameter("latitude_of_origin", 0), new ProjectionParameter("central_meridian", p.CentralMeridian),
                new ProjectionParameter("scale_factor", p.ScaleFactor), new ProjectionParameter("false_easting", p.FalseEasting),
                new ProjectionParameter("false_northing", 0)
            };
            return Factory.CreateProjectedCoordinateSystem(p.Name ?? "PCS", gcs, Factory.CreateProjection("Transverse_Mercator", "Transverse_Mercator", parameters),
                new ProjNet.CoordinateSystems.LinearUnit(p.CoordinateUnit?.MetersPerUnit ?? 1, "unit", "", 0, "", "", ""),
                new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
        }

        private static ProjNet.CoordinateSystems.GeographicCoordinateSystem Geographic(ISpatialReference g)
        {
            foreach (var e in Ellipsoids)
            {
                if (g.FactoryCode != e.Code && (g.FactoryCode != 0 || g.Name == null || g.Name.IndexOf(e.Name, StringComparison.OrdinalIgnoreCase) < 0)) continue;
                var ellipsoid = Factory.CreateFlattenedSphere(e.Name, e.A, e.InvF, ProjNet.CoordinateSystems.LinearUnit.Metre);
                var datum = Factory.CreateHorizontalDatum("datum", DatumType.HD_Geocentric, ellipsoid, null);
                return Factory.CreateGeographicCoordinateSystem(e.Name, AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
                    new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            }
            return null;
        }
    }
}
