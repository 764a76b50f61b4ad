// Stand-in for the spatial references of ESRI.ArcGIS.Geometry: a spatial reference is kept by its
// well-known id (WKID), name and linear unit; a projected system also by its geographic system,
// projection, central meridian, false easting and scale factor, which the codes of the CGCS2000
// Gauss-Krüger and WGS 84 UTM zones give and a .prj file names (Projections.cs projects with them).
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Geometry
{
    public interface ISpatialReference
    {
        string Name { get; }
        int FactoryCode { get; }
        string Alias { get; set; }
        void SetDomain(double xMin, double xMax, double yMin, double yMax);
        void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax);
    }

    public interface ILinearUnit
    {
        string Name { get; }
        double MetersPerUnit { get; }
    }

    public interface IGeographicCoordinateSystem : ISpatialReference { }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        ILinearUnit CoordinateUnit { get; }
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
        double FalseEasting { get; set; }
        double CentralMeridian { get; set; }
        IProjection Projection { get; }
    }

    public class LinearUnit : ILinearUnit, IUnit
    {
        public string Name { get; set; } = "Meter";
        public double MetersPerUnit { get; set; } = 1;
    }

    public class SpatialReferenceBase : ISpatialReference
    {
        private double[] domain = { -1e9, 1e9, -1e9, 1e9 };
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public void SetDomain(double xMin, double xMax, double yMin, double yMax) => domain = new[] { xMin, xMax, yMin, yMax };
        public void GetDomain(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = domain[0]; xMax = domain[1]; yMin = domain[2]; yMax = domain[3];
        }
    }

    public class GeographicCoordinateSystem : SpatialReferenceBase, IGeographicCoordinateSystem { }
    public class GeographicCoordinateSystemClass : GeographicCoordinateSystem { }

    public class ProjectedCoordinateSystem : SpatialReferenceBase, IProjectedCoordinateSystem, IProjectedCoordinateSystemEdit
    {
        /// <summary>Takes the name, geographic system, unit and the false easting and central meridian parameters.</summary>
        public void Define(ref object name, ref object alias, ref object abbreviation, ref object remarks, ref object usage,
            ref object geographicCoordinateSystem, ref object projectedUnit, ref object projection, ref object parameters)
        {
            // Abbreviation, remarks and usage are ignored, and of the parameters only false
            // easting, central meridian and scale factor are kept, while ArcObjects keeps every
            // parameter the projection takes.
            Name = name as string;
            Alias = alias as string;
            GeographicCoordinateSystem = geographicCoordinateSystem as IGeographicCoordinateSystem;
            CoordinateUnit = projectedUnit as ILinearUnit ?? CoordinateUnit;
            foreach (var p in parameters as IParameter[] ?? new IParameter[0])
            {
                if (p?.FactoryCode == (int)esriSRParameterType.esriSRParameter_FalseEasting) FalseEasting = p.Value;
                if (p?.FactoryCode == (int)esriSRParameterType.esriSRParameter_CentralMeridian) CentralMeridian = p.Value;
                if (p?.FactoryCode == (int)esriSRParameterType.esriSRParameter_ScaleFactor) ScaleFactor = p.Value;
            }
            Method = (projection as IProjection)?.Name;
        }

        /// <summary>The projection's name, e.g. Gauss_Kruger or Transverse_Mercator.</summary>
        internal string Method;
        internal double ScaleFactor = 1;

        public ILinearUnit CoordinateUnit { get; set; } = new LinearUnit();
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get; set; }
        public double FalseEasting { get; set; }
        public double CentralMeridian { get; set; }
        public IProjection Projection => Method == null ? null : new Projection { Name = Method };
    }
    public class ProjectedCoordinateSystemClass : ProjectedCoordinateSystem { }

    public interface ISpatialReferenceFactory
    {
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
    }

    public interface ISpatialReferenceFactory2 : ISpatialReferenceFactory
    {
        IProjection CreateProjection(int projectionType);
        IUnit CreateUnit(int unitType);
        IParameter CreateParameter(int parameterType);
    }

    public interface IUnit { }
    public interface ISpatialReferenceFactory3 : ISpatialReferenceFactory2
    {
        ISpatialReference CreateSpatialReference(int srType);
    }

    public class SpatialReferenceEnvironment : ISpatialReferenceFactory3
    {
        public IProjection CreateProjection(int projectionType) => new Projection { FactoryCode = projectionType, Name = Enum.GetName(typeof(esriSRProjectionType), projectionType) ?? "Projection_" + projectionType };

        /// <summary>Only the metre (9001) is known.</summary>
        public IUnit CreateUnit(int unitType)
        {
            // Any unit but the metre throws here, while ArcObjects also creates feet, kilometres
            // and the other linear and angular units.
            if (unitType != (int)esriSRUnitType.esriSRUnit_Meter)
                throw new ArgumentException("The unit code is not known: " + unitType);
            return new LinearUnit();
        }

        /// <summary>Geographic or projected by the code, as the two factories above decide.</summary>
        public ISpatialReference CreateSpatialReference(int srType)
        {
            try { return CreateGeographicCoordinateSystem(srType); }
            catch (ArgumentException) { return CreateProjectedCoordinateSystem(srType); }
        }

        /// <summary>Writes the name, geographic system, unit and parameters in the .prj form the reader above takes.</summary>
        public void ExportESRISpatialReferenceToPRJFile(string prjFile, ISpatialReference spatialReference)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            // Only the name, the geographic system's name, the projection, three parameters and
            // the unit are written, where ArcObjects writes the full definition with datum,
            // spheroid, prime meridian and every parameter.
            if (spatialReference is IProjectedCoordinateSystem pcs)
                File.WriteAllText(prjFile, string.Format(inv, "PROJCS[\"{0}\",GEOGCS[\"{1}\"],PROJECTION[\"{6}\"],PARAMETER[\"False_Easting\",{2}],PARAMETER[\"Central_Meridian\",{3}],PARAMETER[\"Scale_Factor\",{7}],UNIT[\"{4}\",{5}]]",
                    pcs.Name, pcs.GeographicCoordinateSystem?.Name, pcs.FalseEasting, pcs.CentralMeridian, pcs.CoordinateUnit?.Name ?? "Meter", pcs.CoordinateUnit?.MetersPerUnit ?? 1,
                    (pcs as ProjectedCoordinateSystem)?.Method, (pcs as ProjectedCoordinateSystem)?.ScaleFactor ?? 1));
            else
                File.WriteAllText(prjFile, "GEOGCS[\"" + spatialReference.Name + "\"]");
        }

        public IParameter CreateParameter(int parameterType) => new Parameter { FactoryCode = parameterType, Name = Enum.GetName(typeof(esriSRParameterType), parameterType) };

        /// <summary>Geographic codes lie below 10000 (EPSG 4xxx, ESRI 37xxx/104xxx are accepted too).</summary>
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType)
        {
            if (gcsType <= 0 || (gcsType >= 5000 && gcsType < 37000) || (gcsType > 38000 && gcsType < 104000) || gcsType > 105000)
                throw new ArgumentException("The geographic coordinate system code is not known: " + gcsType);
            // The name is GCS_ and the code in this stub, while ArcObjects gives the system's own
            // name, such as GCS_WGS_1984 for 4326, with its datum and units.
            return new GeographicCoordinateSystem { FactoryCode = gcsType, Name = "GCS_" + gcsType };
        }

        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType)
        {
            if (pcsType <= 0)
                throw new ArgumentException("The projected coordinate system code is not known: " + pcsType);
            // Any positive code is accepted, and codes outside the CGCS2000 and UTM ranges give a
            // system with only a name and code, with no projection or geographic system, while
            // ArcObjects defines each known code fully and rejects unknown ones.
            var pcs = new ProjectedCoordinateSystem { FactoryCode = pcsType, Name = "PCS_" + pcsType };
            // CGCS2000 Gauss-Krüger: 6-degree zones 13-23 with the zone in the easting (4491-4501) and
            // without (4502-4512), 3-degree zones 25-45 likewise (4513-4533, 4534-4554); WGS 84 UTM north.
            int zone = 0;
            if (pcsType >= 4491 && pcsType <= 4512) { pcs.CentralMeridian = 75 + 6 * ((pcsType - 4491) % 11); zone = pcsType <= 4501 ? pcsType - 4491 + 13 : 0; }
            else if (pcsType >= 4513 && pcsType <= 4554) { pcs.CentralMeridian = 75 + 3 * ((pcsType - 4513) % 21); zone = pcsType <= 4533 ? pcsType - 4513 + 25 : 0; }
            else if (pcsType >= 32601 && pcsType <= 32660) { pcs.CentralMeridian = 6 * (pcsType - 32600) - 183; pcs.ScaleFactor = 0.9996; }
            else return pcs;
            pcs.Method = "Transverse_Mercator";
            pcs.FalseEasting = zone * 1000000 + 500000;
            pcs.GeographicCoordinateSystem = CreateGeographicCoordinateSystem(pcsType > 32600 ? 4326 : 4490);
            return pcs;
        }

        /// <summary>Reads the name, unit and geographic system name of a .prj (WKT) file.</summary>
        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            string wkt = File.ReadAllText(prjFile);
            var name = Regex.Match(wkt, "^\\s*(PROJCS|GEOGCS)\\[\"([^\"]*)\"");
            if (!name.Success)
                throw new ArgumentException("Not a coordinate system file: " + prjFile);
            if (name.Groups[1].Value == "GEOGCS")
                return new GeographicCoordinateSystem { Name = name.Groups[2].Value };
            var gcs = Regex.Match(wkt, "GEOGCS\\[\"([^\"]*)\"");
            var unit = Regex.Match(wkt, "UNIT\\[\"([^\"]*)\",([0-9.eE+-]+)\\]\\s*(,\\s*AUTHORITY[^\\]]*\\])?\\s*\\]\\s*$");
            var cm = Regex.Match(wkt, "PARAMETER\\[\"Central_Meridian\",([0-9.eE+-]+)\\]");
            var fe = Regex.Match(wkt, "PARAMETER\\[\"False_Easting\",([0-9.eE+-]+)\\]");
            var k = Regex.Match(wkt, "PARAMETER\\[\"Scale_Factor\",([0-9.eE+-]+)\\]");
            // Only these values are read, and false northing, latitude of origin, datum and
            // spheroid are dropped, unlike ArcObjects, which builds the whole definition from the
            // file.
            return new ProjectedCoordinateSystem
            {
                Name = name.Groups[2].Value,
                GeographicCoordinateSystem = gcs.Success ? new GeographicCoordinateSystem { Name = gcs.Groups[1].Value } : null,
                CoordinateUnit = unit.Success ? new LinearUnit { Name = unit.Groups[1].Value, MetersPerUnit = double.Parse(unit.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) } : new LinearUnit(),
                CentralMeridian = cm.Success ? double.Parse(cm.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0,
                FalseEasting = fe.Success ? double.Parse(fe.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0,
                ScaleFactor = k.Success ? double.Parse(k.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 1,
                Method = Regex.Match(wkt, "PROJECTION\\[\"([^\"]*)\"").Groups[1].Value
            };
        }
    }
    public class SpatialReferenceEnvironmentClass : SpatialReferenceEnvironment { }
}
