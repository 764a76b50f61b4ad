/*
 * Each test builds a map or page-layout control, runs one or more tools on it, and then checks the
 * extent, scale, current tool or graphics the control ends up with. Fixed-step tools act as soon
 * as they are executed and install no current tool. Interactive tools become the control's current
 * tool and are then driven by mouse calls given in pixel coordinates. The extent-history checks
 * depend on the order in which the earlier tools ran, so the steps of that test cannot be
 * reordered.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using System.Reflection;
using System.Windows.Forms;
using WelleNo.Arcgis.Core.Geometry;
using WelleNo.Arcgis.Core.Tool;
using Xunit;

namespace WelleNo.Tests.ArcgisCore
{
    /// <summary>
    /// The map control is a WinForms control, which Mono creates only with a display (xvfb-run).
    /// The stand-in control is 800×600 pixels; an extent of the same size maps pixel (x, y) to (x, 600 − y).
    /// </summary>
    public class MapToolsTests
    {
        /// <summary>
        /// Non-default bounds let a test give the extent a size other than the control's, as the
        /// box-zoom test does with a 20000×10000 extent in a 1000×500 window.
        /// </summary>
        private static AxMapControl NewMap(double xMin = 0, double yMin = 0, double xMax = 800, double yMax = 600)
        {
            var control = new AxMapControl();
            control.Extent = new EnvelopeClass(xMin, yMin, xMax, yMax);
            return control;
        }

        [Fact]
        public void FixedZoom_FullExtent_AndExtentHistory()
        {
            var control = NewMap();
            control.ActiveView.FullExtent = new EnvelopeClass(-1000, -1000, 1000, 1000);

            // The fixed zoom in narrows the 800-wide extent to 600 and keeps its centre at x = 0 +
            // 800/2 = 400; the fixed zoom out then restores the width of 800.
            new ZoomInFixedMapTool().Execute(control);
            Assert.Equal(600, control.Extent.Width, 6);
            Assert.Equal(400, control.Extent.XMin + control.Extent.Width / 2, 6);
            new ZoomOutFixedMapTool().Execute(control);
            Assert.Equal(800, control.Extent.Width, 6);

            // The full extent set above is 2000 units square, so YMin becomes −1000.
            new FullExtentMapTool().Execute(control);
            Assert.Equal(-1000, control.Extent.YMin, 6);

            // Back returns to the 800-wide extent in use before the full extent, and forward goes
            // to the full extent again, whose height is 2000.
            new LastExtentBackMapTool().Execute(control);
            Assert.Equal(800, control.Extent.Width, 6);
            new LastExtentForwardMapTool().Execute(control);
            Assert.Equal(2000, control.Extent.Height, 6);
            // Fixed-step tools leave the control with no current tool.
            Assert.Null(control.CurrentTool);
        }

        [Fact]
        public void InteractiveTools_BecomeCurrent_AndMoveTheExtentWithTheMouse()
        {
            var control = NewMap();

            var pan = new PanMapTool();
            pan.Execute(control);
            Assert.Same(pan, GisTool<AxMapControl>.Current);
            // The drag moves the mouse +50 px in x and +20 px in y. Since pixel y runs downward,
            // the content moves left-to-right and down, so the extent shifts to XMin −50 and YMin
            // +20.
            control.CurrentTool.OnMouseDown(1, 0, 100, 100);
            control.CurrentTool.OnMouseUp(1, 0, 150, 120);
            Assert.Equal(-50, control.Extent.XMin, 6);
            Assert.Equal(20, control.Extent.YMin, 6);

            new ZoomInMapTool().Execute(control);
            Assert.IsType<ControlsMapZoomInToolClass>(control.CurrentTool);
            // The box is 200×100 px, which is 200×100 map units. Fitting it into the 4:3 window
            // gives a width of 200 and a height of 150.
            control.CurrentTool.OnMouseDown(1, 0, 100, 100);
            control.CurrentTool.OnMouseUp(1, 0, 300, 200);
            Assert.Equal(200, control.Extent.Width, 6);

            new ZoomOutMapTool().Execute(control);
            Assert.IsType<ControlsMapZoomOutToolClass>(control.CurrentTool);
        }

        [Fact]
        public void DrawPoint_ClicksAddPoints_AfterTheUiChecksTheCommandAgain()
        {
            var control = new AxPageLayoutControl();
            var tool = new DrawPointLayoutTool();
            tool.Execute(control);
            // CanExecute is called again, as the UI does after the tool has run.
            Assert.True(tool.CanExecute(control));
            try
            {
                // OnMouseDown is protected on Control, so reflection raises a left click at pixel
                // (100, 100) the way a real mouse event would.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0) });
                // The layout's graphics hold the map frame first, and then the marker the click
                // added.
                var elements = (IGraphicsContainer)control.ActiveView;
                elements.Reset();
                Assert.IsType<MapFrame>(elements.Next());
                Assert.IsType<MarkerElementClass>(elements.Next());
            }
            finally
            {
                // Cancel sits in finally, so the tool is cancelled even when an assertion fails.
                tool.Cancel();
            }
        }

        /// <summary>
        /// A box zoom to a 10 km square in a 1000 × 500 px window shows it 20 km wide, fitted to the window
        /// about its centre: the scale the status bar shows is 1:75,591 at 96 dpi and a pixel is 20 m both ways.
        /// </summary>
        [Fact]
        public void BoxZoom_FitsTheExtentToTheWindow_SoScaleAndPixelsAgree()
        {
            // The box from (250, 0) to (750, 500) spans 500×500 px, which at 20 map units per
            // pixel is a 10000 m square. Fitting that square to the 2:1 window shows it 20000 m
            // wide, still 20 m per pixel. At 96 dpi a pixel is 0.0254/96 m, and 20 ÷ 0.000264583 ≈
            // 75591.
            var control = NewMap(0, 0, 20000, 10000);
            control.Size = new System.Drawing.Size(1000, 500);

            new ZoomInMapTool().Execute(control);
            control.CurrentTool.OnMouseDown(1, 0, 250, 0);
            control.CurrentTool.OnMouseUp(1, 0, 750, 500);

            Assert.Equal(75591, System.Math.Round(control.MapScale));
            // Pixels 100 apart are 2000 m apart in x. In y, map values fall as pixel rows go down,
            // so a.Y − b.Y is positive.
            IPoint a = control.ToMapPoint(0, 0), b = control.ToMapPoint(100, 100);
            Assert.Equal(2000, b.X - a.X, 6);
            Assert.Equal(2000, a.Y - b.Y, 6);
        }

        [Fact]
        public void MapUnitNames()
        {
            var control = NewMap();
            control.MapUnits = esriUnits.esriMeters;
            // GetMapUnit maps the control's MapUnits to a display name, and unknown units get
            // their own name.
            Assert.Equal("米", control.GetMapUnit());
            control.MapUnits = esriUnits.esriDecimalDegrees;
            Assert.Equal("度", control.GetMapUnit());
            control.MapUnits = esriUnits.esriUnknownUnits;
            Assert.Equal("未知单位", control.GetMapUnit());
        }

        [Fact]
        public void ClearSelection_OnAMapWithoutLayers()
        {
            var control = NewMap();
            // Clearing the selection on a map with no layers completes and installs no current
            // tool.
            new ClearSelectMapTool().Execute(control);
            Assert.Null(control.CurrentTool);
        }

        [Fact]
        public void AreaMeasure_DoubleClickClosesThePolygon_AndGivesItsArea()
        {
            var control = NewMap();
            // OnCreate binds the measure tool to the control's object before any mouse input
            // reaches it.
            var tool = new AreaMeasureModel(control, false);
            tool.OnCreate(control.Object);

            // The clicks at pixels (0,600), (100,600) and (100,500) are map points (0,0), (100,0)
            // and (100,100), a right triangle of area 100·100/2 = 5000.
            tool.OnMouseDown(1, 0, 0, 600);
            tool.OnMouseDown(1, 0, 100, 600);
            tool.OnMouseDown(1, 0, 100, 500);
            tool.OnDblClick();

            Assert.Equal(5000, tool.Area, 6);
            // The closed ring repeats its first point, giving 3 + 1 = 4 points.
            Assert.Equal(4, ((IPointCollection)tool.polygon).PointCount);
            Assert.Single(((Map)control.Map).Elements, e => e is WelleNo.Arcgis.Core.Geometry.PolygonElement);
        }
    }
}
