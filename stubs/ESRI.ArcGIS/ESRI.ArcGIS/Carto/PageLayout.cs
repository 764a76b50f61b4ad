// Stand-in for the page layout (ESRI.ArcGIS.Carto PageLayout, Page): a page of a given size in
// centimetres holding one map frame and the elements added to it. Nothing is drawn or printed.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IPage
    {
        void PutCustomSize(double width, double height);
        void QuerySize(out double width, out double height);
        esriUnits Units { get; set; }
        short Orientation { get; set; }
    }

    public class Page : IPage
    {
        public short Orientation { get; set; } = 1;
        private double width = 21, height = 29.7;
        public esriUnits Units { get; set; } = esriUnits.esriCentimeters;
        public void PutCustomSize(double width, double height) { this.width = width; this.height = height; }
        public void QuerySize(out double width, out double height) { width = this.width; height = this.height; }
    }

    public interface IPageLayout
    {
        IPage Page { get; }
        void ZoomToWhole();
    }

    public class PageLayout : ViewBase, IPageLayout
    {
        private readonly MapFrame mapFrame;

        /// <summary>A new layout holds one map frame covering the page, showing a new map.</summary>
        public PageLayout()
        {
            Page.QuerySize(out double w, out double h);
            mapFrame = new MapFrame { Map = new Map(), Geometry = new EnvelopeClass(1, 1, w - 1, h - 1) };
            elements.Add(mapFrame);
            Extent = new EnvelopeClass(0, 0, w, h);
        }

        public IPage Page { get; } = new Page();
        public override IMap FocusMap { get => mapFrame.Map; set => mapFrame.Map = value; }

        public void ZoomToWhole()
        {
            Page.QuerySize(out double w, out double h);
            Extent = new EnvelopeClass(0, 0, w, h);
        }

        protected override IEnvelope DefaultFullExtent()
        {
            Page.QuerySize(out double w, out double h);
            return new EnvelopeClass(0, 0, w, h);
        }

        /// <summary>Deleting all elements keeps the map frame, as the layout cannot be without it.</summary>
        public override void DeleteAllElements()
        {
            base.DeleteAllElements();
            elements.Add(mapFrame);
        }
    }
}
