// Stand-in for JSONConverterGeometry of ESRI.ArcGIS.Geometry: writes and reads points, multipoints,
// polylines, polygons and envelopes in the published JSON geometry format ({"x","y"}, {"points"},
// {"paths"}, {"rings"}, {"xmin","ymin","xmax","ymax"}), with the spatial reference's wkid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public interface IJSONConverterGeometry
    {
        void WriteGeometry(IJSONWriter writer, string name, IGeometry geometry, bool bForceZ);
        IGeometry ReadGeometry(IJSONReader reader, esriGeometryType type, bool bHasZ, bool bHasM);
    }

    public class JSONConverterGeometry : IJSONConverterGeometry
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static string N(double v) => v.ToString("R", Inv);
        private static string Pt(IPoint p) => "[" + N(p.X) + "," + N(p.Y) + "]";

        /// <summary>
        /// bForceZ is ignored and only x and y are written, whereas ArcObjects also writes z and m
        /// values for Z-aware or M-aware geometries, and z when bForceZ is set.
        /// </summary>
        public void WriteGeometry(IJSONWriter writer, string name, IGeometry geometry, bool bForceZ)
        {
            var sb = new StringBuilder();
            if (name != null) sb.Append('"').Append(name).Append("\":");
            sb.Append('{');
            if (geometry is IPoint p) sb.Append("\"x\":" + N(p.X) + ",\"y\":" + N(p.Y));
            else if (geometry is IEnvelope e) sb.Append("\"xmin\":" + N(e.XMin) + ",\"ymin\":" + N(e.YMin) + ",\"xmax\":" + N(e.XMax) + ",\"ymax\":" + N(e.YMax));
            else if (geometry is PointSequence s)
            {
                string key = s is Multipoint ? "points" : s is Polygon ? "rings" : "paths";
                var parts = s.Parts.Where(q => q.Count > 0).Select(q => "[" + string.Join(",", q.Select(Pt)) + "]");
                sb.Append('"').Append(key).Append("\":");
                sb.Append(key == "points" ? "[" + string.Join(",", s.AllPoints.Select(Pt)) + "]" : "[" + string.Join(",", parts) + "]");
            }
            else throw new ArgumentException("The geometry type cannot be written as JSON.");
            var sr = geometry.SpatialReference;
            if (sr != null && sr.FactoryCode > 0) sb.Append(",\"spatialReference\":{\"wkid\":" + sr.FactoryCode + "}");
            sb.Append('}');
            writer.WriteRaw(sb.ToString());
        }

        /// <summary>
        /// bHasZ and bHasM are ignored and only x and y are read, whereas ArcObjects reads z and m
        /// values when these flags are set.
        /// </summary>
        public IGeometry ReadGeometry(IJSONReader reader, esriGeometryType type, bool bHasZ, bool bHasM)
        {
            string json = reader.Text ?? "";
            IGeometry result;
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint:
                    result = new PointClass { X = Number(json, "x"), Y = Number(json, "y") };
                    break;
                case esriGeometryType.esriGeometryEnvelope:
                    result = new EnvelopeClass(Number(json, "xmin"), Number(json, "ymin"), Number(json, "xmax"), Number(json, "ymax"));
                    break;
                case esriGeometryType.esriGeometryMultipoint:
                case esriGeometryType.esriGeometryPolyline:
                case esriGeometryType.esriGeometryPolygon:
                    PointSequence seq = type == esriGeometryType.esriGeometryPolygon ? new PolygonClass()
                        : type == esriGeometryType.esriGeometryPolyline ? (PointSequence)new PolylineClass() : new MultipointClass();
                    string key = type == esriGeometryType.esriGeometryPolygon ? "rings" : type == esriGeometryType.esriGeometryPolyline ? "paths" : "points";
                    var m = Regex.Match(json, "\"" + key + "\"\\s*:\\s*\\[(.*)\\]", RegexOptions.Singleline);
                    if (!m.Success) throw new ArgumentException("The JSON holds no " + key + ".");
                    seq.Parts.Clear();
                    var parts = key == "points" ? new[] { m.Groups[1].Value } : Regex.Split(m.Groups[1].Value, "\\]\\s*\\]\\s*,\\s*\\[\\s*\\[");
                    foreach (var part in parts)
                    {
                        var pts = Regex.Matches(part, "(-?[0-9.eE+-]+)\\s*,\\s*(-?[0-9.eE+-]+)")
                            .Cast<Match>().Select(x => (IPoint)new PointClass { X = double.Parse(x.Groups[1].Value, Inv), Y = double.Parse(x.Groups[2].Value, Inv) }).ToList();
                        seq.Parts.Add(pts);
                    }
                    result = seq;
                    break;
                default:
                    throw new ArgumentException("The geometry type cannot be read from JSON: " + type);
            }
            var wkid = Regex.Match(json, "\"wkid\"\\s*:\\s*([0-9]+)");
            if (wkid.Success)
            {
                int code = int.Parse(wkid.Groups[1].Value, Inv);
                // Only the wkid is kept, with its digits as the name, whereas ArcObjects builds
                // the full spatial reference for that wkid, with its proper name.
                result.SpatialReference = new SpatialReferenceBase { FactoryCode = code, Name = code.ToString(Inv) };
            }
            return result;
        }

        private static double Number(string json, string key)
        {
            var m = Regex.Match(json, "\"" + key + "\"\\s*:\\s*(-?[0-9.eE+-]+)");
            if (!m.Success) throw new ArgumentException("The JSON holds no " + key + ".");
            return double.Parse(m.Groups[1].Value, Inv);
        }
    }
    public class JSONConverterGeometryClass : JSONConverterGeometry { }
}
