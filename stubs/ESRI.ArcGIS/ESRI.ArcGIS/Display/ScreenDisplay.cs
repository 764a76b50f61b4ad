// Stand-in for the screen display of ESRI.ArcGIS.Display: the display transformation maps pixels of
// the control's client area to the visible map extent (y grows downwards on screen), and feedbacks
// keep the points they are given. Nothing is drawn.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public interface IDisplayTransformation
    {
        IEnvelope VisibleBounds { get; set; }
        IEnvelope Bounds { get; set; }
        tagRECT get_DeviceFrame();
        void FromMapPoint(IPoint mapPoint, out int x, out int y);
        IPoint ToMapPoint(int x, int y);
        double Resolution { get; set; }
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        int hDC { get; }
    }

    public interface IScreenDisplay : IDisplay
    {
        void Invalidate(IEnvelope rect, bool erase, short cacheId);
        void UpdateWindow();
    }

    /// <summary>Output settings of a display: how many pixels a raster is resampled by when drawn.</summary>
    public interface IOutputRasterSettings
    {
        int ResampleRatio { get; set; }
    }

    public class DisplayTransformation : IDisplayTransformation, IOutputRasterSettings
    {
        public int ResampleRatio { get; set; } = 1;
        private readonly Func<tagRECT> frame;
        private IEnvelope visible = new EnvelopeClass(0, 0, 100, 100);

        public DisplayTransformation(Func<tagRECT> frame) { this.frame = frame; }

        /// <summary>The extent as set, grown on its short side to the window's proportions about its centre, as the engine shows it.</summary>
        public IEnvelope VisibleBounds
        {
            get
            {
                double w = Math.Max(visible.Width, visible.Height * Width / Height), h = w * Height / Width;
                double x = (visible.XMin + visible.XMax) / 2, y = (visible.YMin + visible.YMax) / 2;
                return new EnvelopeClass(x - w / 2, y - h / 2, x + w / 2, y + h / 2) { SpatialReference = visible.SpatialReference };
            }
            set => visible = value;
        }
        public IEnvelope Bounds { get; set; }
        public double Resolution { get; set; } = 96;
        public ISpatialReference SpatialReference { get; set; }
        public tagRECT get_DeviceFrame() => frame();

        private double Width => Math.Max(1, frame().right - frame().left);
        private double Height => Math.Max(1, frame().bottom - frame().top);

        public void FromMapPoint(IPoint mapPoint, out int x, out int y)
        {
            var v = VisibleBounds;
            x = (int)Math.Round((mapPoint.X - v.XMin) / v.Width * Width);
            y = (int)Math.Round((v.YMax - mapPoint.Y) / v.Height * Height);
        }

        public IPoint ToMapPoint(int x, int y)
        {
            var v = VisibleBounds;
            return new PointClass
            {
                X = v.XMin + x * v.Width / Width,
                Y = v.YMax - y * v.Height / Height,
                SpatialReference = SpatialReference
            };
        }
    }

    public class ScreenDisplay : IScreenDisplay
    {
        public ScreenDisplay(IDisplayTransformation transformation) { DisplayTransformation = transformation; }
        public IDisplayTransformation DisplayTransformation { get; }
        /// <summary>
        /// Always 0 in this stub, where ArcObjects' ScreenDisplay gives the handle of the device
        /// context of the window it draws into.
        /// </summary>
        public int hDC => 0;
        public void Invalidate(IEnvelope rect, bool erase, short cacheId) { }
        public void UpdateWindow() { }
    }

    public interface IDisplayFeedback
    {
        IDisplay Display { get; set; }
        ISymbol Symbol { get; set; }
        void MoveTo(IPoint point);
        void Refresh(int hDC);
    }

    public interface INewLineFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolyline Stop();
    }

    public interface INewPolygonFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolygon Stop();
    }

    /// <summary>A feedback keeps the vertices it is given and the last cursor position.</summary>
    public abstract class NewFeedbackBase<T> : IDisplayFeedback where T : PointSequence, new()
    {
        protected T shape;
        public IDisplay Display { get; set; }
        public ISymbol Symbol { get; set; }
        public IPoint Cursor { get; private set; }
        public void MoveTo(IPoint point) => Cursor = point;
        public void Refresh(int hDC) { }
        public void Start(IPoint point) { shape = new T(); AddPoint(point); }
        public void AddPoint(IPoint point)
        {
            object missing = Type.Missing;
            shape.AddPoint(point, ref missing, ref missing);
        }
    }

    public class NewLineFeedback : NewFeedbackBase<Polyline>, INewLineFeedback
    {
        public IPolyline Stop() { var s = shape; shape = null; return s; }
    }
    public class NewLineFeedbackClass : NewLineFeedback { }

    public class NewPolygonFeedback : NewFeedbackBase<Polygon>, INewPolygonFeedback
    {
        public IPolygon Stop() { var s = shape; shape = null; s?.Close(); return s; }
    }
    public class NewPolygonFeedbackClass : NewPolygonFeedback { }

    public interface IRubberBand
    {
        IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol);
    }

    /// <summary>No mouse tracking without a screen: TrackNew returns no geometry.</summary>
    public class RubberLine : IRubberBand
    {
        public IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol) => null;
    }
    public class RubberLineClass : RubberLine { }
}
