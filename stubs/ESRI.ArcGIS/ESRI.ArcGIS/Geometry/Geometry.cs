// Stand-in for the geometry classes of ESRI.ArcGIS.Geometry (Point, Envelope, Polyline, Polygon, Ring,
// Multipoint, GeometryBag). They keep the coordinates the code sets and compute plain planar figures
// (envelope, length, area, centroid, distance, convex hull); Project re-expresses them through the
// projection engine of Projections.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.Geometry
{
    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; set; }
        IEnvelope Envelope { get; }
        bool IsEmpty { get; }
        void SetEmpty();
        void Project(ISpatialReference newReferenceSystem);
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
        void PutCoords(double x, double y);
        void QueryCoords(out double x, out double y);
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        IPoint LowerLeft { get; set; }
        IPoint LowerRight { get; set; }
        IPoint UpperLeft { get; set; }
        IPoint UpperRight { get; set; }
        void PutCoords(double xMin, double yMin, double xMax, double yMax);
        void Expand(double dx, double dy, bool asRatio);
        void CenterAt(IPoint p);
        void Union(IEnvelope other);
        void Offset(double dx, double dy);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        IPoint Point { get; }
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void AddPoint(IPoint inPoint, ref object before);
        void AddPoint(IPoint inPoint);
        void AddPointCollection(IPointCollection newPoints);
        void UpdatePoint(int i, IPoint p);
        void RemovePoints(int index, int count);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
        bool IsClosed { get; }
    }

    public interface IPolycurve : ICurve { }
    public interface IPolyline : IPolycurve { }
    public interface IPolygon : IPolycurve
    {
        void Close();
        void SimplifyPreserveFromTo();
    }
    public interface IRing : ICurve
    {
        void Close();
    }
    public interface IMultipoint : IGeometry { }
    public interface IGeometryBag : IGeometry { }

    public interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
    }

    public interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
    }

    public interface ITopologicalOperator
    {
        IGeometry ConvexHull();
        IGeometry Buffer(double distance);
        void Simplify();
        IGeometry Union(IGeometry other);
        void ConstructUnion(IEnumGeometry geometries);
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
    }

    public interface IRelationalOperator
    {
        bool Contains(IGeometry other);
        bool Within(IGeometry other);
        bool Disjoint(IGeometry other);
    }

    public interface IEnumGeometry
    {
        int Count { get; }
        void Reset();
        IGeometry Next();
    }

    public interface ISegment : ICurve { }
    public interface ICircularArc : ISegment { }
    public interface ISegmentCollection
    {
        int SegmentCount { get; }
        void AddSegment(ISegment segment, ref object before, ref object after);
        void SetCircle(IPoint cp, double circleRadius);
    }

    /// <summary>Common state of every geometry: its spatial reference.</summary>
    public abstract class GeometryBase : IGeometry, IZAware, IMAware
    {
        public bool ZAware { get; set; }
        public bool MAware { get; set; }
        public abstract esriGeometryType GeometryType { get; }
        public ISpatialReference SpatialReference { get; set; }
        public abstract IEnvelope Envelope { get; }
        public abstract bool IsEmpty { get; }
        public abstract void SetEmpty();

        /// <summary>The coordinates are re-expressed in the new system; a geometry without a system only takes it on.</summary>
        public void Project(ISpatialReference newReferenceSystem)
        {
            var f = SpatialReference == null || newReferenceSystem == null || IsEmpty ? null : ProjectionEngine.Between(SpatialReference, newReferenceSystem);
            if (f != null) Reproject(f);
            SpatialReference = newReferenceSystem;
        }

        protected internal abstract void Reproject(Func<double, double, (double X, double Y)> f);

        internal static EnvelopeClass EnvelopeOf(IEnumerable<IPoint> points, ISpatialReference sr)
        {
            var env = new EnvelopeClass { SpatialReference = sr };
            foreach (var p in points)
                env.Include(p.X, p.Y);
            return env;
        }
    }

    public class Point : GeometryBase, IPoint, IProximityOperator, ITopologicalOperator, IRelationalOperator
    {
        private bool empty = true;
        private double x, y;
        public Point() { }
        public Point(double x, double y) { PutCoords(x, y); }

        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPoint;
        public double X { get => x; set { x = value; empty = false; } }
        public double Y { get => y; set { y = value; empty = false; } }
        public double Z { get; set; }
        public double M { get; set; }
        public override bool IsEmpty => empty;
        public override void SetEmpty() { empty = true; x = y = 0; }
        public override IEnvelope Envelope => new EnvelopeClass(X, Y, X, Y) { SpatialReference = SpatialReference };
        public void PutCoords(double x, double y) { X = x; Y = y; }
        public void QueryCoords(out double x, out double y) { x = X; y = Y; }
        protected internal override void Reproject(Func<double, double, (double X, double Y)> f) => (x, y) = f(x, y);

        public double ReturnDistance(IGeometry other) => GeometryMath.Distance(this, other);
        public IGeometry ConvexHull() => Clone();
        public IGeometry Buffer(double distance) => GeometryMath.Circle(this, distance);
        public void Simplify() { }
        public IGeometry Union(IGeometry other) => GeometryMath.Union(this, other);
        public void ConstructUnion(IEnumGeometry geometries) { }
        /// <summary>The point itself when it lies on the other geometry's segments, else nothing.</summary>
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            var result = new MultipointClass { SpatialReference = SpatialReference };
            if (GeometryMath.Crossings(new List<IPoint> { this, this }, other).Count > 0) result.Parts[0].Add(new PointClass { X = X, Y = Y });
            return result;
        }
        public bool Contains(IGeometry other) => other is IPoint p && p.X == X && p.Y == Y;
        public bool Within(IGeometry other) => GeometryMath.Contains(other, this);
        public bool Disjoint(IGeometry other) => !Within(other) && GeometryMath.Distance(this, other) > 0;

        internal Point Clone() => new Point(X, Y) { Z = Z, M = M, SpatialReference = SpatialReference };
    }

    public class PointClass : Point { }

    public class EnvelopeClass : GeometryBase, IEnvelope, IArea, IRelationalOperator
    {
        private bool empty = true;
        private double xMin, yMin, xMax, yMax;
        public EnvelopeClass() { }
        public EnvelopeClass(double xMin, double yMin, double xMax, double yMax) { PutCoords(xMin, yMin, xMax, yMax); }

        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryEnvelope;
        /// <summary>Setting an edge makes the envelope non-empty, as building one edge by edge does.</summary>
        public double XMin { get => xMin; set { xMin = value; empty = false; } }
        public double YMin { get => yMin; set { yMin = value; empty = false; } }
        public double XMax { get => xMax; set { xMax = value; empty = false; } }
        public double YMax { get => yMax; set { yMax = value; empty = false; } }
        public double Width { get => XMax - XMin; set { XMax = XMin + value; } }
        public double Height { get => YMax - YMin; set { YMax = YMin + value; } }
        public IPoint LowerLeft { get => Corner(XMin, YMin); set { XMin = value.X; YMin = value.Y; empty = false; } }
        public IPoint LowerRight { get => Corner(XMax, YMin); set { XMax = value.X; YMin = value.Y; empty = false; } }
        public IPoint UpperLeft { get => Corner(XMin, YMax); set { XMin = value.X; YMax = value.Y; empty = false; } }
        public IPoint UpperRight { get => Corner(XMax, YMax); set { XMax = value.X; YMax = value.Y; empty = false; } }
        public override bool IsEmpty => empty;
        public override void SetEmpty() { empty = true; xMin = yMin = xMax = yMax = 0; }
        public override IEnvelope Envelope => new EnvelopeClass(XMin, YMin, XMax, YMax) { SpatialReference = SpatialReference };
        public double Area => Width * Height;
        public IPoint Centroid => Corner((XMin + XMax) / 2, (YMin + YMax) / 2);

        public void PutCoords(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = Math.Min(xMin, xMax); XMax = Math.Max(xMin, xMax);
            YMin = Math.Min(yMin, yMax); YMax = Math.Max(yMin, yMax);
            empty = false;
        }

        public void Expand(double dx, double dy, bool asRatio)
        {
            double hw = asRatio ? Width * dx / 2 : Width / 2 + dx;
            double hh = asRatio ? Height * dy / 2 : Height / 2 + dy;
            double cx = (XMin + XMax) / 2, cy = (YMin + YMax) / 2;
            PutCoords(cx - hw, cy - hh, cx + hw, cy + hh);
        }

        public void CenterAt(IPoint p)
        {
            double w = Width, h = Height;
            PutCoords(p.X - w / 2, p.Y - h / 2, p.X + w / 2, p.Y + h / 2);
        }

        public void Union(IEnvelope other)
        {
            if (other == null || other.IsEmpty) return;
            Include(other.XMin, other.YMin);
            Include(other.XMax, other.YMax);
        }

        public void Offset(double dx, double dy) => PutCoords(XMin + dx, YMin + dy, XMax + dx, YMax + dy);

        /// <summary>The box round the projected corners and edge midpoints.</summary>
        protected internal override void Reproject(Func<double, double, (double X, double Y)> f)
        {
            var pts = new[] { f(XMin, YMin), f(XMin, YMax), f(XMax, YMin), f(XMax, YMax), f((XMin + XMax) / 2, YMin), f((XMin + XMax) / 2, YMax), f(XMin, (YMin + YMax) / 2), f(XMax, (YMin + YMax) / 2) };
            PutCoords(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y));
        }

        internal void Include(double x, double y)
        {
            if (empty) { PutCoords(x, y, x, y); return; }
            PutCoords(Math.Min(XMin, x), Math.Min(YMin, y), Math.Max(XMax, x), Math.Max(YMax, y));
        }

        public bool Contains(IGeometry other)
        {
            var e = other?.Envelope;
            return e != null && !e.IsEmpty && e.XMin >= XMin && e.XMax <= XMax && e.YMin >= YMin && e.YMax <= YMax;
        }
        public bool Within(IGeometry other) => GeometryMath.Contains(other, this);
        public bool Disjoint(IGeometry other)
        {
            var e = other?.Envelope;
            return e == null || e.IsEmpty || e.XMin > XMax || e.XMax < XMin || e.YMin > YMax || e.YMax < YMin;
        }

        private IPoint Corner(double x, double y) => new Point(x, y) { SpatialReference = SpatialReference };
    }

    /// <summary>A point sequence with parts: the shared body of polylines, polygons, rings and multipoints.</summary>
    public abstract class PointSequence : GeometryBase, IPointCollection, IGeometryCollection, ISegmentCollection,
        IProximityOperator, ITopologicalOperator, IRelationalOperator
    {
        internal readonly List<List<IPoint>> Parts = new List<List<IPoint>> { new List<IPoint>() };

        internal IEnumerable<IPoint> AllPoints => Parts.SelectMany(p => p);
        public int PointCount => Parts.Sum(p => p.Count);
        public IPoint get_Point(int i) => AllPoints.ElementAt(i);
        public IPoint Point => PointCount > 0 ? get_Point(0) : null;
        public override bool IsEmpty => PointCount == 0;
        public override void SetEmpty() { Parts.Clear(); Parts.Add(new List<IPoint>()); }
        public override IEnvelope Envelope => EnvelopeOf(AllPoints, SpatialReference);

        /// <summary>Each vertex is replaced by its projected copy, so points shared with other geometries stay.</summary>
        protected internal override void Reproject(Func<double, double, (double X, double Y)> f)
        {
            foreach (var part in Parts)
                for (int i = 0; i < part.Count; i++)
                {
                    var (x, y) = f(part[i].X, part[i].Y);
                    part[i] = new Point(x, y) { Z = part[i].Z, M = part[i].M };
                }
        }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            // before and after are indices within the last part only; ArcObjects counts vertex
            // indices across all parts, as get_Point here does.
            var last = Parts[Parts.Count - 1];
            if (before is int b) last.Insert(b, inPoint);
            else if (after is int a) last.Insert(a + 1, inPoint);
            else last.Add(inPoint);
        }

        public void AddPoint(IPoint inPoint, ref object before) { object m = Type.Missing; AddPoint(inPoint, ref before, ref m); }
        public void AddPoint(IPoint inPoint) { object m = Type.Missing; AddPoint(inPoint, ref m, ref m); }
        public void AddPointCollection(IPointCollection newPoints) { for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i)); }

        public void UpdatePoint(int i, IPoint p)
        {
            foreach (var part in Parts)
            {
                if (i < part.Count) { part[i] = p; return; }
                i -= part.Count;
            }
            throw new ArgumentOutOfRangeException(nameof(i));
        }

        public void RemovePoints(int index, int count)
        {
            // index also counts within the last part only, unlike ArcObjects, where it is a vertex
            // index across all parts.
            var last = Parts[Parts.Count - 1];
            last.RemoveRange(index, count);
        }

        public int GeometryCount => Parts.Count(p => p.Count > 0);
        public IGeometry get_Geometry(int index) => MakePart(Parts.Where(p => p.Count > 0).ElementAt(index));
        protected abstract IGeometry MakePart(List<IPoint> points);

        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            var pts = inGeometry is PointSequence s ? s.AllPoints.ToList()
                : inGeometry is IPoint p ? new List<IPoint> { p }
                : inGeometry is IEnvelope e ? new List<IPoint> { e.LowerLeft, e.UpperLeft, e.UpperRight, e.LowerRight, e.LowerLeft }
                : new List<IPoint>();
            if (Parts.Count == 1 && Parts[0].Count == 0) Parts[0] = pts;
            else Parts.Add(pts);
        }

        public int SegmentCount => Parts.Sum(p => Math.Max(0, p.Count - 1));
        public void AddSegment(ISegment segment, ref object before, ref object after)
        {
            var last = Parts[Parts.Count - 1];
            // Only the end points of the segment are kept, so a circular arc becomes its straight
            // chord; ArcObjects keeps the curve in the segment collection.
            if (last.Count == 0) last.Add(segment.FromPoint);
            last.Add(segment.ToPoint);
        }

        public void SetCircle(IPoint cp, double circleRadius)
        {
            SetEmpty();
            // The circle is the 65-vertex polygon from GeometryMath.Circle, stepping 1/64 turn
            // clockwise from due east of the centre. ArcObjects' SetCircle makes one true circular
            // arc, so Area here falls short by about 0.16% (32·sin(π/32)·r² ≈ 3.1365r² against
            // πr²).
            Parts[0].AddRange(((PointSequence)GeometryMath.Circle(cp, circleRadius)).AllPoints);
        }

        public double Length => Parts.Sum(p => GeometryMath.PathLength(p));
        public IPoint FromPoint { get => Point; set { if (PointCount > 0) UpdatePoint(0, value); else { object m = Type.Missing; AddPoint(value, ref m, ref m); } } }
        public IPoint ToPoint { get => PointCount > 0 ? get_Point(PointCount - 1) : null; set { object m = Type.Missing; AddPoint(value, ref m, ref m); } }
        public bool IsClosed => PointCount > 2 && FromPoint.X == ToPoint.X && FromPoint.Y == ToPoint.Y;

        public double ReturnDistance(IGeometry other) => GeometryMath.Distance(this, other);
        public IGeometry ConvexHull() => GeometryMath.ConvexHull(AllPoints, SpatialReference);
        /// <summary>No overlay engine: the convex hull of a circle round every vertex, which holds all that
        /// lies within the distance of the geometry.</summary>
        public IGeometry Buffer(double distance) => IsEmpty ? new Polygon { SpatialReference = SpatialReference } : GeometryMath.ConvexHull(AllPoints.SelectMany(p => ((PointSequence)GeometryMath.Circle(p, distance)).AllPoints), SpatialReference);
        public virtual void Simplify() { }
        public IGeometry Union(IGeometry other) => GeometryMath.Union(this, other);
        /// <summary>The points where the segments of the two geometries cross, whatever dimension is asked.</summary>
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            // ArcObjects returns a polyline or polygon when one or two dimensions are asked. This
            // stub always gives a multipoint of crossing points, so shared stretches and
            // overlapping areas come back only as points.
            var result = new MultipointClass { SpatialReference = SpatialReference };
            foreach (var part in Parts)
                result.Parts[0].AddRange(GeometryMath.Crossings(part, other));
            return result;
        }
        public void ConstructUnion(IEnumGeometry geometries)
        {
            geometries.Reset();
            for (var g = geometries.Next(); g != null; g = geometries.Next())
            {
                object m = Type.Missing;
                AddGeometry(g, ref m, ref m);
            }
        }
        public bool Contains(IGeometry other) => GeometryMath.Contains(this, other);
        public bool Within(IGeometry other) => GeometryMath.Contains(other, this);
        public bool Disjoint(IGeometry other) => GeometryMath.Distance(this, other) > 0 && !Within(other) && !Contains(other);
    }

    public class Polyline : PointSequence, IPolyline
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolyline;
        protected override IGeometry MakePart(List<IPoint> points) { var l = new PathClass(); l.Parts[0].AddRange(points); return l; }
    }
    public class PolylineClass : Polyline { }

    public class PathClass : Polyline, ICurve
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPath;
    }

    public class Polygon : PointSequence, IPolygon, IArea
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolygon;
        protected override IGeometry MakePart(List<IPoint> points) { var r = new Ring { SpatialReference = SpatialReference }; r.Parts[0].AddRange(points); return r; }
        public void Close() { foreach (var p in Parts) GeometryMath.ClosePath(p); }
        /// <summary>
        /// Only closes the rings; ArcObjects' Simplify also reorients rings and resolves
        /// self-intersections and overlapping rings.
        /// </summary>
        public override void Simplify() => Close();
        public void SimplifyPreserveFromTo() => Close();
        /// <summary>Rings are summed with their sign, clockwise outer rings positive; a single ring counts positive either way.</summary>
        public double Area
        {
            get
            {
                var rings = Parts.Where(p => p.Count > 2).ToList();
                if (rings.Count == 1) return Math.Abs(GeometryMath.SignedArea(rings[0]));
                return -rings.Sum(r => GeometryMath.SignedArea(r));
            }
        }
        /// <summary>
        /// The mean of all vertices, with a closing vertex counted again. For the closed square
        /// (0,0),(0,1),(1,1),(1,0),(0,0) that gives (0.4, 0.4), while ArcObjects gives the centre
        /// of gravity of the area, (0.5, 0.5).
        /// </summary>
        public IPoint Centroid => GeometryMath.Centroid(AllPoints, SpatialReference);
    }
    public class PolygonClass : Polygon { }

    public class Ring : Polygon, IRing
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryRing;
    }
    public class RingClass : Ring { }

    public class Multipoint : PointSequence, IMultipoint
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryMultipoint;
        protected override IGeometry MakePart(List<IPoint> points) => points[0];
    }
    public class MultipointClass : Multipoint { }

    /// <summary>A bag keeps whole geometries, not their points.</summary>
    public class GeometryBag : GeometryBase, IGeometryBag, IGeometryCollection, IEnumGeometry
    {
        private readonly List<IGeometry> items = new List<IGeometry>();
        private int cursor;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryBag;
        public override bool IsEmpty => items.Count == 0;
        public override void SetEmpty() => items.Clear();
        protected internal override void Reproject(Func<double, double, (double X, double Y)> f)
        {
            foreach (var g in items.OfType<GeometryBase>()) g.Reproject(f);
        }
        public override IEnvelope Envelope
        {
            get
            {
                var env = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var g in items) env.Union(g.Envelope);
                return env;
            }
        }
        public int GeometryCount => items.Count;
        public IGeometry get_Geometry(int index) => items[index];
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) => items.Add(inGeometry);
        public int Count => items.Count;
        public void Reset() => cursor = 0;
        public IGeometry Next() => cursor < items.Count ? items[cursor++] : null;
    }
    public class GeometryBagClass : GeometryBag { }

    /// <summary>Planar figures shared by the geometry classes.</summary>
    internal static class GeometryMath
    {
        /// <summary>Crossing points of the path's segments with the other geometry's segments (a point counts as a segment of length 0).</summary>
        public static List<IPoint> Crossings(List<IPoint> path, IGeometry other)
        {
            var others = other is PointSequence seq ? seq.Parts : other is IPoint op ? new List<List<IPoint>> { new List<IPoint> { op, op } } : new List<List<IPoint>>();
            var found = new List<IPoint>();
            for (int i = 0; i + 1 < path.Count; i++)
                foreach (var o in others)
                    for (int j = 0; j + 1 < o.Count; j++)
                    {
                        IPoint a = path[i], b = path[i + 1], c = o[j], d = o[j + 1];
                        double r = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
                        if (Math.Abs(r) < 1e-12)
                        {
                            // Parallel: only a segment of length 0 (a point) lying on the other one counts.
                            bool abPoint = a.X == b.X && a.Y == b.Y;
                            if (!abPoint && !(c.X == d.X && c.Y == d.Y)) continue;
                            IPoint p = abPoint ? a : c, s1 = abPoint ? c : a, s2 = abPoint ? d : b;
                            if (Math.Abs((s2.X - s1.X) * (p.Y - s1.Y) - (s2.Y - s1.Y) * (p.X - s1.X)) > 1e-9) continue;
                            if (p.X < Math.Min(s1.X, s2.X) - 1e-9 || p.X > Math.Max(s1.X, s2.X) + 1e-9 || p.Y < Math.Min(s1.Y, s2.Y) - 1e-9 || p.Y > Math.Max(s1.Y, s2.Y) + 1e-9) continue;
                            found.Add(new PointClass { X = p.X, Y = p.Y });
                            continue;
                        }
                        double t = ((c.X - a.X) * (d.Y - c.Y) - (c.Y - a.Y) * (d.X - c.X)) / r;
                        double u = ((c.X - a.X) * (b.Y - a.Y) - (c.Y - a.Y) * (b.X - a.X)) / r;
                        if (t >= -1e-12 && t <= 1 + 1e-12 && u >= -1e-12 && u <= 1 + 1e-12)
                            found.Add(new PointClass { X = a.X + t * (b.X - a.X), Y = a.Y + t * (b.Y - a.Y) });
                    }
            return found;
        }

        public static double PathLength(List<IPoint> p)
        {
            double s = 0;
            for (int i = 1; i < p.Count; i++) s += Dist(p[i - 1], p[i]);
            return s;
        }

        public static double Dist(IPoint a, IPoint b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        public static double SignedArea(List<IPoint> p)
        {
            double s = 0;
            for (int i = 0; i < p.Count; i++)
            {
                var a = p[i]; var b = p[(i + 1) % p.Count];
                s += a.X * b.Y - b.X * a.Y;
            }
            return s / 2;
        }

        public static void ClosePath(List<IPoint> p)
        {
            if (p.Count > 2 && (p[0].X != p[p.Count - 1].X || p[0].Y != p[p.Count - 1].Y))
                p.Add(new Point(p[0].X, p[0].Y));
        }

        public static IPoint Centroid(IEnumerable<IPoint> points, ISpatialReference sr)
        {
            var list = points.ToList();
            if (list.Count == 0) return new Point { SpatialReference = sr };
            return new Point(list.Average(p => p.X), list.Average(p => p.Y)) { SpatialReference = sr };
        }

        private static IEnumerable<IPoint> Points(IGeometry g)
        {
            if (g is IPoint p) return new[] { p };
            if (g is PointSequence s) return s.AllPoints;
            if (g is IEnvelope e) return new[] { e.LowerLeft, e.UpperLeft, e.UpperRight, e.LowerRight };
            if (g is GeometryBag b) return Enumerable.Range(0, b.GeometryCount).SelectMany(i => Points(b.get_Geometry(i)));
            return Enumerable.Empty<IPoint>();
        }

        private static IEnumerable<(IPoint, IPoint)> Segments(IGeometry g)
        {
            if (g is PointSequence s)
            {
                foreach (var part in s.Parts)
                {
                    for (int i = 1; i < part.Count; i++) yield return (part[i - 1], part[i]);
                    if (g is Polygon && part.Count > 2) yield return (part[part.Count - 1], part[0]);
                }
            }
            else if (g is IEnvelope e)
            {
                var c = Points(e).ToList();
                for (int i = 0; i < 4; i++) yield return (c[i], c[(i + 1) % 4]);
            }
        }

        private static double SegDist(IPoint p, IPoint a, IPoint b, out IPoint nearest)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
            nearest = new Point(a.X + t * dx, a.Y + t * dy);
            return Dist(p, nearest);
        }

        public static double Distance(IGeometry a, IGeometry b)
        {
            if (Points(a).Any(p => Contains(b, p)) || Points(b).Any(p => Contains(a, p))) return 0;
            if (Segments(a).Any(s => Segments(b).Any(t => Cross(s, t)))) return 0;
            double d = double.MaxValue;
            foreach (var p in Points(a))
            {
                foreach (var (s, t) in Segments(b)) d = Math.Min(d, SegDist(p, s, t, out _));
                if (!Segments(b).Any()) foreach (var q in Points(b)) d = Math.Min(d, Dist(p, q));
            }
            foreach (var p in Points(b))
                foreach (var (s, t) in Segments(a)) d = Math.Min(d, SegDist(p, s, t, out _));
            return d == double.MaxValue ? 0 : d;
        }

        /// <summary>Whether two segments cross at a point inside both (touching at an end is found by the distances).</summary>
        private static bool Cross((IPoint A, IPoint B) s, (IPoint A, IPoint B) t)
        {
            Func<IPoint, IPoint, IPoint, double> side = (o, a, b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            return side(s.A, s.B, t.A) * side(s.A, s.B, t.B) < 0 && side(t.A, t.B, s.A) * side(t.A, t.B, s.B) < 0;
        }

        /// <summary>Area geometries contain what lies inside them (every vertex inside, ray casting).</summary>
        public static bool Contains(IGeometry container, IGeometry inner)
        {
            if (container is IEnvelope e) return ((EnvelopeClass)e.Envelope).Contains(inner);
            if (!(container is Polygon poly)) return false;
            var pts = Points(inner).ToList();
            // Only vertices are tested, so a segment that leaves a concave polygon between two
            // inside vertices still counts as contained here; ArcObjects' Contains checks the
            // whole geometry.
            return pts.Count > 0 && pts.All(p => poly.Parts.Where(r => r.Count > 2).Count(r => Inside(r, p)) % 2 == 1);
        }

        private static bool Inside(List<IPoint> ring, IPoint p)
        {
            bool c = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y) &&
                    p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                    c = !c;
            }
            return c;
        }

        /// <summary>Monotone-chain convex hull as a polygon.</summary>
        public static IGeometry ConvexHull(IEnumerable<IPoint> points, ISpatialReference sr)
        {
            var pts = points.Select(p => (p.X, p.Y)).Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var hull = new List<(double X, double Y)>();
            Func<(double X, double Y), (double X, double Y), (double X, double Y), double> cross =
                (o, a, b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in pass == 0 ? pts : Enumerable.Reverse(pts))
                {
                    while (hull.Count >= start + 2 && cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            var polygon = new Polygon { SpatialReference = sr };
            // clockwise, as outer rings are
            foreach (var p in Enumerable.Reverse(hull)) polygon.Parts[0].Add(new Point(p.X, p.Y));
            polygon.Close();
            return polygon;
        }

        /// <summary>No overlay engine: the union keeps the parts of both geometries side by side.</summary>
        public static IGeometry Union(IGeometry a, IGeometry b)
        {
            // ArcObjects dissolves overlapping parts into one outline. Here a 1 by 1 clockwise
            // square unioned with itself gives two identical rings, and Polygon.Area then sums
            // both to 2 rather than 1.
            PointSequence result = a is IPoint || a is Multipoint ? new Multipoint() : a is Polyline && !(a is Polygon) ? (PointSequence)new Polyline() : new Polygon();
            result.SpatialReference = a.SpatialReference;
            object m = Type.Missing;
            foreach (var g in new[] { a, b })
            {
                if (g is PointSequence s) foreach (var part in s.Parts.Where(q => q.Count > 0)) result.Parts.Add(part.ToList());
                else if (g != null) result.AddGeometry(g, ref m, ref m);
            }
            result.Parts.RemoveAll(q => q.Count == 0);
            if (result.Parts.Count == 0) result.Parts.Add(new List<IPoint>());
            return result;
        }

        public static IGeometry Circle(IPoint center, double radius)
        {
            var polygon = new Polygon { SpatialReference = center.SpatialReference };
            for (int i = 0; i <= 64; i++)
            {
                double a = -2 * Math.PI * i / 64;
                polygon.Parts[0].Add(new Point(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a)));
            }
            return polygon;
        }
    }
}
