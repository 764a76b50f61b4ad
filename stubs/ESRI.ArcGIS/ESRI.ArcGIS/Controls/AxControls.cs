// Stand-in for the ArcGIS map and page-layout controls (ESRI.ArcGIS.Controls AxMapControl,
// AxPageLayoutControl): WinForms controls holding a map or page layout (layers, extent with history,
// elements, selection) and the current tool, which receives the control's mouse events. Object
// returns the control itself as the hook that commands and tools are created on. The map control
// tracks rectangles, polygons and pans by following the mouse until the gesture ends. Nothing is drawn.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.Controls
{
    /// <summary>What a hook exposes to the commands and tools created on it.</summary>
    public interface IHookControl
    {
        IActiveView ActiveView { get; }
        ITool CurrentTool { get; set; }
    }

    public interface IMapControlDefault : IHookControl
    {
        IMap Map { get; set; }
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; set; }
    }
    public interface IMapControl2 : IMapControlDefault { }
    public interface IMapControl3 : IMapControl2 { }
    public interface IMapControl4 : IMapControl3 { }

    public interface IPageLayoutControlDefault : IHookControl
    {
        IPageLayout PageLayout { get; set; }
    }
    public interface IPageLayoutControl : IPageLayoutControlDefault { }
    public interface IPageLayoutControl2 : IPageLayoutControl { }
    public interface IPageLayoutControl3 : IPageLayoutControl2 { }

    /// <summary>The control side shared by the map and page-layout controls: current tool and mouse forwarding.</summary>
    public abstract class AxViewControl : Control, ISupportInitialize
    {
        private ITool currentTool;
        private Func<int, MouseEventArgs, bool> tracker;

        protected AxViewControl()
        {
            base.MouseDown += (s, e) => Forward(e, 1, (t, b, x, y) => t.OnMouseDown(b, ShiftState(), x, y), RaiseMouseDown);
            base.MouseUp += (s, e) => Forward(e, 2, (t, b, x, y) => t.OnMouseUp(b, ShiftState(), x, y), RaiseMouseUp);
            base.MouseMove += (s, e) => Forward(e, 0, (t, b, x, y) => t.OnMouseMove(b, ShiftState(), x, y), RaiseMouseMove);
            base.MouseDoubleClick += (s, e) => Forward(e, 3, (t, b, x, y) => t.OnDblClick(), RaiseDoubleClick);
            base.Resize += (s, e) => UpdateFrame();
        }

        protected abstract ViewBase View { get; }
        public IActiveView ActiveView => View;
        public object Object => this;
        public esriControlsMousePointer MousePointer { get; set; }
        public string DocumentFilename { get; set; }

        /// <summary>A new tool is made current; the one it replaces is deactivated.</summary>
        public ITool CurrentTool
        {
            get => currentTool;
            set
            {
                if (currentTool != null && !ReferenceEquals(currentTool, value)) currentTool.Deactivate();
                currentTool = value;
            }
        }

        public IEnvelope Extent { get => View.Extent; set => View.Extent = value; }
        public IEnvelope FullExtent { get => View.FullExtent; set => View.FullExtent = value; }

        public IPoint ToMapPoint(int x, int y) => View.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
        public void FromMapPoint(IPoint point, ref int x, ref int y) => View.ScreenDisplay.DisplayTransformation.FromMapPoint(point, out x, out y);

        public void Refresh(esriViewDrawPhase phase, object layerOrElement = null, object envelope = null) => View.PartialRefresh(phase, layerOrElement, envelope as IEnvelope);

        public void BeginInit() { }
        public void EndInit() { }

        protected void UpdateFrame()
        {
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
                View.DeviceFrame = new tagRECT { right = ClientSize.Width, bottom = ClientSize.Height };
        }

        private static int ShiftState() =>
            ((Control.ModifierKeys & Keys.Shift) != 0 ? 1 : 0) | ((Control.ModifierKeys & Keys.Control) != 0 ? 2 : 0) | ((Control.ModifierKeys & Keys.Alt) != 0 ? 4 : 0);

        /// <summary>Where the last button went down: the start of a tracked gesture.</summary>
        protected System.Drawing.Point LastDown { get; private set; }

        /// <summary>Runs the window's messages until the tracker says the gesture has ended (kind: 0 move,
        /// 1 down, 2 up, 3 double-click), or with whileButton until the buttons are up; meanwhile the
        /// mouse goes to the tracker, not to the tool or the handlers.</summary>
        protected void Track(Func<int, MouseEventArgs, bool> track, bool whileButton)
        {
            tracker = track;
            Capture = true;
            try
            {
                do
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                } while (tracker != null && !IsDisposed && (!whileButton || Control.MouseButtons != MouseButtons.None));
            }
            finally
            {
                tracker = null;
                if (!IsDisposed) Capture = false;
            }
        }

        private void Forward(MouseEventArgs e, int kind, Action<ITool, int, int, int> toTool, Action<int, int, int, IPoint> raise)
        {
            if (kind == 1) LastDown = e.Location;
            if (tracker != null)
            {
                if (tracker(kind, e)) tracker = null;
                return;
            }
            int button = e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0;
            if (currentTool is ITool tool) toTool(tool, button, e.X, e.Y);
            raise?.Invoke(button, e.X, e.Y, ToMapPoint(e.X, e.Y));
        }

        protected abstract void RaiseMouseDown(int button, int x, int y, IPoint p);
        protected abstract void RaiseMouseUp(int button, int x, int y, IPoint p);
        protected abstract void RaiseDoubleClick(int button, int x, int y, IPoint p);
        protected virtual void RaiseMouseMove(int button, int x, int y, IPoint p) { }
    }

    public class AxMapControl : AxViewControl, IMapControl4
    {
        private Map map = new Map();
        protected override ViewBase View => map;

        public IMap Map
        {
            get => map;
            set { map = (Map)value ?? new Map(); UpdateFrame(); }
        }

        public ISpatialReference SpatialReference { get => map.SpatialReference; set => map.SpatialReference = value; }
        public esriUnits MapUnits { get => map.MapUnits; set => map.MapUnits = value; }
        public double MapScale { get => map.MapScale; set => map.MapScale = value; }
        public int LayerCount => map.LayerCount;
        public ILayer get_Layer(int index) => map.get_Layer(index);
        public void AddLayer(ILayer layer, int toIndex = 0)
        {
            map.AddLayer(layer);
            if (toIndex > 0) map.MoveLayer(layer, toIndex);
        }
        public void DeleteLayer(int index) => map.DeleteLayer(map.get_Layer(index));
        public void ClearLayers() => map.ClearLayers();
        public void MoveLayerTo(int fromIndex, int toIndex) => map.MoveLayer(map.get_Layer(fromIndex), toIndex);
        public void CenterAt(IPoint centerPoint)
        {
            var e = Extent;
            e.CenterAt(centerPoint);
            Extent = e;
        }

        /// <summary>Nothing is drawn, so there is nothing to flash.</summary>
        public void FlashShape(IGeometry shape, int nFlashes = 1, int flashInterval = 300, object symbol = null) { }

        /// <summary>Raised by the commands that change the feature selection.</summary>
        public event EventHandler OnSelectionChanged;
        internal void RaiseSelectionChanged() => OnSelectionChanged?.Invoke(this, EventArgs.Empty);

        public new event IMapControlEvents2_Ax_OnMouseDownEventHandler OnMouseDown;
        public new event IMapControlEvents2_Ax_OnMouseUpEventHandler OnMouseUp;
        public new event IMapControlEvents2_Ax_OnMouseMoveEventHandler OnMouseMove;
        public new event IMapControlEvents2_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public event IMapControlEvents2_Ax_OnExtentUpdatedEventHandler OnExtentUpdated;

        public bool ShowScrollbars { get; set; } = true;

        /// <summary>Called on a button down: follows the mouse until the button is released and returns the
        /// rectangle dragged, in map units; a click without a drag gives an empty envelope.</summary>
        public IGeometry TrackRectangle()
        {
            System.Drawing.Point from = LastDown, to = from;
            Track((kind, e) => { to = e.Location; return kind == 2; }, true);
            if (from == to) return new EnvelopeClass { SpatialReference = SpatialReference };
            IPoint a = ToMapPoint(from.X, from.Y), b = ToMapPoint(to.X, to.Y);
            return new EnvelopeClass(a.X, a.Y, b.X, b.Y) { SpatialReference = SpatialReference };
        }

        /// <summary>Called on a button down: each click adds a vertex and a double-click ends the polygon;
        /// fewer than three vertices give an empty polygon.</summary>
        public IGeometry TrackPolygon()
        {
            var pixels = new System.Collections.Generic.List<System.Drawing.Point> { LastDown };
            Track((kind, e) =>
            {
                if (kind == 1 && e.Location != pixels[pixels.Count - 1]) pixels.Add(e.Location);
                return kind == 3;
            }, false);
            var polygon = new PolygonClass { SpatialReference = SpatialReference };
            if (pixels.Count < 3) return polygon;
            foreach (var p in pixels) polygon.AddPoint(ToMapPoint(p.X, p.Y));
            polygon.Close();
            return polygon;
        }

        /// <summary>Called on a button down: the extent follows the drag until the button is released.</summary>
        public void Pan()
        {
            var display = ActiveView.ScreenDisplay.DisplayTransformation;
            IEnvelope start = Extent, moved = Extent;
            var origin = ToMapPoint(LastDown.X, LastDown.Y);
            Track((kind, e) =>
            {
                display.VisibleBounds = start;
                var p = ToMapPoint(e.X, e.Y);
                moved = Extent;
                moved.Offset(origin.X - p.X, origin.Y - p.Y);
                display.VisibleBounds = moved;
                Invalidate();
                return kind == 2;
            }, true);
            display.VisibleBounds = start;
            if (moved.XMin != start.XMin || moved.YMin != start.YMin) Extent = moved;
        }

        /// <summary>Layer files (.lyr) are a binary format the stand-in cannot read.</summary>
        public void AddLayerFromFile(string lyrPath, int toIndex = 0) => throw new System.Runtime.InteropServices.COMException("Layer files cannot be read by the ArcGIS stand-in: " + lyrPath);

        protected override void RaiseMouseDown(int button, int x, int y, IPoint p) => OnMouseDown?.Invoke(this, new IMapControlEvents2_OnMouseDownEvent(button, 0, x, y, p.X, p.Y));
        protected override void RaiseMouseUp(int button, int x, int y, IPoint p) => OnMouseUp?.Invoke(this, new IMapControlEvents2_OnMouseUpEvent(button, 0, x, y, p.X, p.Y));
        protected override void RaiseDoubleClick(int button, int x, int y, IPoint p) => OnDoubleClick?.Invoke(this, new IMapControlEvents2_OnDoubleClickEvent(button, 0, x, y, p.X, p.Y));
        protected override void RaiseMouseMove(int button, int x, int y, IPoint p) => OnMouseMove?.Invoke(this, new IMapControlEvents2_OnMouseMoveEvent(button, 0, x, y, p.X, p.Y));
    }

    public class AxPageLayoutControl : AxViewControl, IPageLayoutControl3
    {
        private PageLayout pageLayout = new PageLayout();
        protected override ViewBase View => pageLayout;

        public IPageLayout PageLayout
        {
            get => pageLayout;
            set { pageLayout = (PageLayout)value ?? new PageLayout(); UpdateFrame(); }
        }

        public IPage Page => pageLayout.Page;
        public IGraphicsContainer GraphicsContainer => pageLayout;

        public IElement FindElementByName(string name, int occurrence = 1)
        {
            int seen = 0;
            foreach (var e in pageLayout.Elements)
                if (e is IElementProperties p && p.Name == name && ++seen == occurrence) return e;
            return null;
        }

        public new event IPageLayoutControlEvents_Ax_OnMouseDownEventHandler OnMouseDown;
        public new event IPageLayoutControlEvents_Ax_OnDoubleClickEventHandler OnDoubleClick;

        protected override void RaiseMouseDown(int button, int x, int y, IPoint p) => OnMouseDown?.Invoke(this, new IPageLayoutControlEvents_OnMouseDownEvent(button, 0, x, y, p.X, p.Y));
        protected override void RaiseMouseUp(int button, int x, int y, IPoint p) { }
        protected override void RaiseDoubleClick(int button, int x, int y, IPoint p) => OnDoubleClick?.Invoke(this, new IPageLayoutControlEvents_OnDoubleClickEvent(button, 0, x, y, p.X, p.Y));
    }

    public interface IHookHelper
    {
        object Hook { get; set; }
        IActiveView ActiveView { get; }
        IMap FocusMap { get; }
        IPageLayout PageLayout { get; }
    }

    /// <summary>Finds the active view of the hook a command or tool was created on.</summary>
    public class HookHelper : IHookHelper
    {
        public object Hook { get; set; }
        public IActiveView ActiveView => (Hook as IHookControl)?.ActiveView ?? Hook as IActiveView;
        public IMap FocusMap => ActiveView?.FocusMap;
        public IPageLayout PageLayout => (Hook as IPageLayoutControlDefault)?.PageLayout ?? Hook as IPageLayout;
    }
    public class HookHelperClass : HookHelper { }
}
