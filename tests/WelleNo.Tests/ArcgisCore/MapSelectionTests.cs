using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Arcgis.Core.Utility;
using Xunit;

namespace WelleNo.Tests.ArcgisCore
{
    /// <summary>
    /// 002's selection tools on an 800×600 pixel map control (needs xvfb-run) showing map units 0–800 × 0–600,
    /// so pixel (x, y) is map point (x, 600 − y). 001's select-by-attribute window and 009's map page are WPF and
    /// do not load under Mono: the tests take the 002 tools they call (ZoomToSelectedFeaturesMapTool after
    /// SelectedByAttributePage.ShowFeatures has added the found features to the layer's selection;
    /// SelectElementMapTool behind 009's 选择 button).
    /// </summary>
    public class MapSelectionTests
    {
        private static (AxMapControl, FeatureLayer) NewMap(params IGeometry[] shapes)
        {
            var fc = ArcGisUtility.CreateMemoryFeatureClass(null, "samples");
            foreach (var shape in shapes)
            {
                var f = fc.CreateFeature();
                f.Shape = shape;
                f.Store();
            }
            var layer = new FeatureLayerClass { FeatureClass = fc };
            var control = new AxMapControl();
            control.AddLayer(layer);
            control.Extent = new EnvelopeClass(0, 0, 800, 600);
            return (control, layer);
        }

        private static IPolyline Line(double x1, double y1, double x2, double y2)
        {
            var line = new PolylineClass();
            line.AddPoint(new PointClass { X = x1, Y = y1 });
            line.AddPoint(new PointClass { X = x2, Y = y2 });
            return line;
        }

        [Fact]
        public void ZoomToSelected_TakesTheLayersSelection()
        {
            var (control, layer) = NewMap(new PointClass { X = 100, Y = 100 }, new PointClass { X = 1000, Y = 1000 }, new PointClass { X = 1400, Y = 1300 });
            var cursor = layer.Search(new QueryFilterClass { WhereClause = "OBJECTID > 1" }, false);
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) ((IFeatureSelection)layer).Add(f);

            new ZoomToSelectedFeaturesMapTool().Execute(control);

            Assert.Equal(1200, control.Extent.XMin + control.Extent.Width / 2, 6);
            Assert.Equal(1150, control.Extent.YMin + control.Extent.Height / 2, 6);
            Assert.Equal(400, control.Extent.Width, 6);
        }

        [Fact]
        public void SelectButton_BoxDraggedAcrossALine_SelectsIt()
        {
            var (control, _) = NewMap(Line(100, 100, 700, 500));
            new SelectElementMapTool().Execute(control);

            control.CurrentTool.OnMouseDown(1, 0, 350, 250);
            control.CurrentTool.OnMouseUp(1, 0, 450, 350);

            Assert.Equal(1, control.Map.SelectionCount);
        }

        [Fact]
        public void SelectButton_ClickBesideAPoint_SelectsItWithinThreePixels()
        {
            var (control, _) = NewMap(new PointClass { X = 400, Y = 300 }, new PointClass { X = 420, Y = 300 });
            new SelectElementMapTool().Execute(control);

            control.CurrentTool.OnMouseDown(1, 0, 401, 301);
            control.CurrentTool.OnMouseUp(1, 0, 401, 301);

            Assert.Equal(1, control.Map.SelectionCount);
        }
    }
}
