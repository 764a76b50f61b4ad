// Stand-in for the built-in commands and tools of ESRI.ArcGIS.Controls (navigation, selection,
// sketching): they act on the hook's active view. Navigation changes the extent (fixed zoom by a
// factor of 3/4 about the centre, click-zoom by 2, drag-zoom to the dragged box); sketch tools add
// the drawn shape as a graphic element; Identify lists the features under the click in a plain window;
// Add Data would open a window and does nothing here.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.Controls
{
    public abstract class ControlsCommandBase : ICommand
    {
        protected readonly HookHelper Hook = new HookHelper();
        public virtual string Name => GetType().Name;
        /// <summary>
        /// Caption, Message and Tooltip all fall back to the class name here, and Bitmap is 0,
        /// whereas the library's commands supply their own captions, tooltips and images.
        /// </summary>
        public virtual string Caption => Name;
        public string Category => "Controls";
        public string Message => Name;
        public string Tooltip => Name;
        public virtual bool Enabled => Hook.ActiveView != null;
        public bool Checked => false;
        public int Bitmap => 0;
        public virtual void OnCreate(object hook) => Hook.Hook = hook;
        public virtual void OnClick() { }
        protected IActiveView View => Hook.ActiveView ?? throw new InvalidOperationException("The command was not created on a map or page layout.");

        protected void Zoom(double factor, IPoint center = null)
        {
            var e = View.Extent;
            if (center != null) e.CenterAt(center);
            e.Expand(factor, factor, true);
            View.Extent = e;
        }
    }

    public abstract class ControlsToolBase : ControlsCommandBase, ITool
    {
        protected IPoint DownPoint;
        /// <summary>
        /// Cursor is always 0 in this stub, so no tool sets a pointer of its own, unlike the
        /// library's tools, which each supply one.
        /// </summary>
        public int Cursor => 0;
        public virtual void OnMouseDown(int button, int shift, int x, int y) { if (button == 1) DownPoint = View.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y); }
        public virtual void OnMouseMove(int button, int shift, int x, int y) { }
        public virtual void OnMouseUp(int button, int shift, int x, int y) { }
        public virtual void OnDblClick() { }
        public void OnKeyDown(int keyCode, int shift) { }
        public void OnKeyUp(int keyCode, int shift) { }
        public bool OnContextMenu(int x, int y) => false;
        public void Refresh(int hdc) { }
        public virtual bool Deactivate() { DownPoint = null; return true; }
        protected IPoint At(int x, int y) => View.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);

        /// <summary>The map box within 3 pixels of (x, y), the engine's default search tolerance.</summary>
        protected IEnvelope SearchBox(int x, int y)
        {
            var p = At(x, y);
            double tol = ((IProximityOperator)p).ReturnDistance(At(x + 3, y));
            return new EnvelopeClass(p.X - tol, p.Y - tol, p.X + tol, p.Y + tol) { SpatialReference = p.SpatialReference };
        }

        /// <summary>The box from the mouse-down point to (x, y); null for a click without dragging.</summary>
        protected IEnvelope DraggedBox(int x, int y)
        {
            if (DownPoint == null) return null;
            var up = At(x, y);
            if (up.X == DownPoint.X || up.Y == DownPoint.Y) return null;
            return new EnvelopeClass(DownPoint.X, DownPoint.Y, up.X, up.Y);
        }
    }

    public class ControlsMapZoomInFixedCommand : ControlsCommandBase { public override void OnClick() => Zoom(0.75); }
    public class ControlsMapZoomInFixedCommandClass : ControlsMapZoomInFixedCommand { }
    public class ControlsMapZoomOutFixedCommand : ControlsCommandBase { public override void OnClick() => Zoom(1 / 0.75); }
    public class ControlsMapZoomOutFixedCommandClass : ControlsMapZoomOutFixedCommand { }

    public class ControlsMapFullExtentCommand : ControlsCommandBase { public override void OnClick() => View.Extent = View.FullExtent; }
    public class ControlsMapFullExtentCommandClass : ControlsMapFullExtentCommand { }

    public class ControlsMapZoomToLastExtentBackCommand : ControlsCommandBase
    {
        public override bool Enabled => Hook.ActiveView?.ExtentStack.CanUndo() == true;
        public override void OnClick() => View.ExtentStack.Undo();
    }
    public class ControlsMapZoomToLastExtentBackCommandClass : ControlsMapZoomToLastExtentBackCommand { }

    public class ControlsMapZoomToLastExtentForwardCommand : ControlsCommandBase
    {
        public override bool Enabled => Hook.ActiveView?.ExtentStack.CanRedo() == true;
        public override void OnClick() => View.ExtentStack.Redo();
    }
    public class ControlsMapZoomToLastExtentForwardCommandClass : ControlsMapZoomToLastExtentForwardCommand { }

    public class ControlsClearSelectionCommand : ControlsCommandBase
    {
        public override void OnClick()
        {
            View.FocusMap.ClearSelection();
            (Hook.Hook as AxMapControl)?.RaiseSelectionChanged();
        }
    }
    public class ControlsClearSelectionCommandClass : ControlsClearSelectionCommand { }

    /// <summary>Zooms to the envelope of the selected features, as the map's FeatureSelection walks them (the layers' selections).</summary>
    public class ControlsZoomToSelectedCommand : ControlsCommandBase
    {
        public override void OnClick()
        {
            var selected = (IEnumFeature)View.FocusMap.FeatureSelection;
            IEnvelope env = null;
            selected.Reset();
            for (var f = selected.Next(); f != null; f = selected.Next())
            {
                var shape = f.Shape;
                if (shape == null || shape.IsEmpty) continue;
                if (env == null) env = shape.Envelope; else env.Union(shape.Envelope);
            }
            if (env == null) return;
            if (env.Width == 0 || env.Height == 0) { var e = View.Extent; e.CenterAt(((IArea)env).Centroid); env = e; }
            View.Extent = env;
        }
    }
    public class ControlsZoomToSelectedCommandClass : ControlsZoomToSelectedCommand { }

    /// <summary>Would open the add-data window: there is none in the stand-in.</summary>
    public class ControlsAddDataCommand : ControlsCommandBase { }
    public class ControlsAddDataCommandClass : ControlsAddDataCommand { }

    public class ControlsMapZoomInTool : ControlsToolBase
    {
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || DownPoint == null) return;
            var box = DraggedBox(x, y);
            if (box != null) View.Extent = box; else Zoom(0.5, At(x, y));
            DownPoint = null;
        }
    }
    public class ControlsMapZoomInToolClass : ControlsMapZoomInTool { }

    /// <summary>A click zooms out by 2 about the point; a dragged box zooms out so the current extent fits into it.</summary>
    public class ControlsMapZoomOutTool : ControlsToolBase
    {
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || DownPoint == null) return;
            var box = DraggedBox(x, y);
            if (box == null) Zoom(2, At(x, y));
            else
            {
                var e = View.Extent;
                double f = Math.Max(e.Width / box.Width, e.Height / box.Height);
                Zoom(f, ((IArea)box).Centroid);
            }
            DownPoint = null;
        }
    }
    public class ControlsMapZoomOutToolClass : ControlsMapZoomOutTool { }

    /// <summary>Moves the extent by the dragged distance.</summary>
    public class ControlsMapPanTool : ControlsToolBase
    {
        /// <summary>
        /// The extent moves only once, on release, whereas the library's pan tool moves the map
        /// along with the mouse during the drag.
        /// </summary>
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || DownPoint == null) return;
            var up = At(x, y);
            var e = View.Extent;
            e.Offset(DownPoint.X - up.X, DownPoint.Y - up.Y);
            View.Extent = e;
            DownPoint = null;
        }
    }
    public class ControlsMapPanToolClass : ControlsMapPanTool { }

    /// <summary>Selects the features within the search tolerance of the click or touching the dragged box.</summary>
    public class ControlsSelectFeaturesTool : ControlsToolBase
    {
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || DownPoint == null) return;
            IGeometry shape = DraggedBox(x, y) ?? SearchBox(x, y);
            View.FocusMap.SelectByShape(shape, null, false);
            (Hook.Hook as AxMapControl)?.RaiseSelectionChanged();
            DownPoint = null;
        }
    }
    public class ControlsSelectFeaturesToolClass : ControlsSelectFeaturesTool { }

    /// <summary>Lists the fields and values of the features within the search tolerance of the click in a plain window.</summary>
    public class ControlsMapIdentifyTool : ControlsToolBase
    {
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || DownPoint == null) return;
            DownPoint = null;
            var grid = new System.Windows.Forms.DataGridView { Dock = System.Windows.Forms.DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            grid.Columns.Add("Layer", "Layer");
            grid.Columns.Add("Field", "Field");
            grid.Columns.Add("Value", "Value");
            var filter = new SpatialFilterClass { Geometry = SearchBox(x, y) };
            var layers = View.FocusMap.get_Layers(null, true);
            for (var layer = layers.Next(); layer != null; layer = layers.Next())
            {
                if (!(layer is IFeatureLayer fl) || !fl.Visible || fl.FeatureClass == null) continue;
                var cursor = fl.FeatureClass.Search(filter, false);
                for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                    for (int i = 0; i < f.Fields.FieldCount; i++)
                    {
                        var value = f.get_Value(i);
                        grid.Rows.Add(layer.Name, f.Fields.get_Field(i).Name, value is IGeometry g ? g.GeometryType.ToString() : value?.ToString());
                    }
            }
            using (var form = new System.Windows.Forms.Form { Text = "Identify", Width = 400, Height = 300 })
            {
                form.Controls.Add(grid);
                form.ShowDialog();
            }
        }
    }
    public class ControlsMapIdentifyToolClass : ControlsMapIdentifyTool { }

    /// <summary>Selects the graphic element under the click.</summary>
    public class ControlsSelectTool : ControlsToolBase
    {
        /// <summary>
        /// This stub only selects the element on release, whereas the library's select tool also
        /// moves and resizes the selected elements by dragging.
        /// </summary>
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1 || !(View is IGraphicsContainerSelect select)) return;
            select.UnselectAllElements();
            var found = View.GraphicsContainer.LocateElements(At(x, y), 0);
            var element = found?.Next();
            if (element != null) select.SelectElement(element);
        }
    }
    public class ControlsSelectToolClass : ControlsSelectTool { }

    /// <summary>Sketch tools collect clicked points and add the finished shape as an element.</summary>
    public abstract class ControlsSketchTool : ControlsToolBase
    {
        protected PointSequence Sketch;
        protected abstract PointSequence NewSketch();
        protected abstract IElement NewElement();

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            base.OnMouseDown(button, shift, x, y);
            if (button != 1) return;
            if (Sketch == null) Sketch = NewSketch();
            object missing = Type.Missing;
            Sketch.AddPoint(At(x, y), ref missing, ref missing);
        }

        public override void OnDblClick() => Finish(Sketch);

        protected void Finish(IGeometry shape)
        {
            Sketch = null;
            if (shape == null || shape.IsEmpty) return;
            var element = NewElement();
            element.Geometry = shape;
            View.GraphicsContainer.AddElement(element, 0);
        }

        public override bool Deactivate() { Sketch = null; return base.Deactivate(); }
    }

    public class ControlsNewLineTool : ControlsSketchTool
    {
        public override string Caption => "New Line";
        protected override PointSequence NewSketch() => new PolylineClass();
        protected override IElement NewElement() => new LineElementClass();
    }
    public class ControlsNewLineToolClass : ControlsNewLineTool { }
    /// <summary>
    /// This stub draws the same straight polyline as the line tool, whereas the library's curve
    /// tool builds a Bézier curve.
    /// </summary>
    public class ControlsNewCurveTool : ControlsNewLineTool { public override string Caption => "New Curve"; }
    public class ControlsNewCurveToolClass : ControlsNewCurveTool { }

    public class ControlsNewPolygonTool : ControlsSketchTool
    {
        public override string Caption => "New Polygon";
        protected override PointSequence NewSketch() => new PolygonClass();
        protected override IElement NewElement() => new PolygonElementClass();
        public override void OnDblClick() { (Sketch as Polygon)?.Close(); base.OnDblClick(); }
    }
    public class ControlsNewPolygonToolClass : ControlsNewPolygonTool { }

    public class ControlsNewMarkerTool : ControlsToolBase
    {
        public override string Caption => "New Marker";
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (button != 1) return;
            View.GraphicsContainer.AddElement(new MarkerElementClass { Geometry = At(x, y) }, 0);
        }
    }
    public class ControlsNewMarkerToolClass : ControlsNewMarkerTool { }

    /// <summary>Drag tools: the dragged box becomes a rectangle, or the circle through the up point around the down point.</summary>
    public class ControlsNewRectangleTool : ControlsToolBase
    {
        public override string Caption => "New Rectangle";
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            var box = DraggedBox(x, y);
            DownPoint = null;
            if (button != 1 || box == null) return;
            var ring = new PolygonClass();
            object m = Type.Missing;
            ring.AddGeometry(box, ref m, ref m);
            View.GraphicsContainer.AddElement(new RectangleElementClass { Geometry = ring }, 0);
        }
    }
    public class ControlsNewRectangleToolClass : ControlsNewRectangleTool { }

    public class ControlsNewCircleTool : ControlsToolBase
    {
        public override string Caption => "New Circle";
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            var center = DownPoint;
            DownPoint = null;
            if (button != 1 || center == null) return;
            double r = ((IProximityOperator)center).ReturnDistance(At(x, y));
            if (r == 0) return;
            var circle = new PolygonClass();
            circle.SetCircle(center, r);
            View.GraphicsContainer.AddElement(new CircleElementClass { Geometry = circle }, 0);
        }
    }
    public class ControlsNewCircleToolClass : ControlsNewCircleTool { }
}
