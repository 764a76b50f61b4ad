// Stand-in for the raster renderers of ESRI.ArcGIS.Carto and the placement of a raster layer (scale,
// shift, rotation): they keep what the code sets, except the rotation, which nothing reads back;
// nothing is drawn.
using System;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum rstResamplingTypes
    {
        RSP_NearestNeighbor = 0,
        RSP_BilinearInterpolation = 1,
        RSP_CubicConvolution = 2,
        RSP_Majority = 3
    }
}

namespace ESRI.ArcGIS.Carto
{
    public enum esriRasterStretchTypesEnum
    {
        esriRasterStretch_NONE = 0,
        esriRasterStretch_DefaultFromSource = 1,
        esriRasterStretch_Custom = 2,
        esriRasterStretch_StandardDeviations = 3,
        esriRasterStretch_HistogramEqualize = 4,
        esriRasterStretch_MinimumMaximum = 5
    }

    public interface IRasterRenderer
    {
        rstResamplingTypes ResamplingType { get; set; }
    }

    public interface IRasterRGBRenderer : IRasterRenderer
    {
        esriRasterStretchTypesEnum StretchType { get; set; }
    }

    public class RasterRGBRenderer : IRasterRGBRenderer
    {
        public rstResamplingTypes ResamplingType { get; set; }
        public esriRasterStretchTypesEnum StretchType { get; set; } = esriRasterStretchTypesEnum.esriRasterStretch_DefaultFromSource;
    }

    public class RasterRGBRendererClass : RasterRGBRenderer { }

    public partial class RasterLayerClass
    {
        private IEnvelope placed;

        /// <summary>The renderer; a raster layer starts with an RGB renderer.</summary>
        public IRasterRenderer Renderer { get; set; } = new RasterRGBRendererClass();

        /// <summary>The extent after scaling and shifting; the raster's own extent until then.</summary>
        public override IEnvelope Extent => placed ?? base.Extent;

        public void Draw(esriDrawPhase drawPhase, IDisplay display, ITrackCancel trackCancel) { }

        /// <summary>Nothing is drawn and nothing reads the rotation back, so it is not kept.</summary>
        public void Rotate(IPoint origin, double angle) { }

        /// <summary>Scales the cell size; the upper-left corner stays where it is.</summary>
        public void ReScale(double xScale, double yScale)
        {
            var e = Extent ?? throw new InvalidOperationException("The raster layer has no extent.");
            placed = new EnvelopeClass(e.XMin, e.YMax - e.Height * yScale, e.XMin + e.Width * xScale, e.YMax) { SpatialReference = e.SpatialReference };
        }

        public void Shift(double dx, double dy)
        {
            var e = Extent ?? throw new InvalidOperationException("The raster layer has no extent.");
            placed = new EnvelopeClass(e.XMin + dx, e.YMin + dy, e.XMax + dx, e.YMax + dy) { SpatialReference = e.SpatialReference };
        }
    }
}
