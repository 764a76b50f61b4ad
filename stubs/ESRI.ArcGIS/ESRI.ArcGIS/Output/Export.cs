// Stand-in for the exporters and printers of ESRI.ArcGIS.Output: they keep their settings, but there is
// no map renderer, so starting an export or a print job fails with a message saying so.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Output
{
    public enum esriExportPDFLayerOptions
    {
        esriExportPDFLayerOptionsNone = 0,
        esriExportPDFLayerOptionsLayersOnly = 1,
        esriExportPDFLayerOptionsLayersAndFeatureAttributes = 2
    }

    public enum esriExportColorspace { esriExportColorspaceRGB = 0, esriExportColorspaceCMYK = 1 }

    public interface IExport
    {
        string ExportFileName { get; set; }
        double Resolution { get; set; }
        IEnvelope PixelBounds { get; set; }
        int StartExporting();
        void FinishExporting();
        void Cleanup();
    }

    public interface IExportPDF2 { esriExportPDFLayerOptions ExportPDFLayersAndFeatureAttributes { get; set; } }
    public interface IExportColorspaceSettings { esriExportColorspace Colorspace { get; set; } }

    public abstract class ExportBase : IExport, IExportPDF2, IExportColorspaceSettings
    {
        public string ExportFileName { get; set; }
        public double Resolution { get; set; } = 96;
        public IEnvelope PixelBounds { get; set; }
        public esriExportPDFLayerOptions ExportPDFLayersAndFeatureAttributes { get; set; }
        public esriExportColorspace Colorspace { get; set; }
        public int StartExporting() => throw new COMException("Exporting needs the map renderer, which the ArcGIS stand-in does not have.");
        public void FinishExporting() { }
        public void Cleanup() { }
    }

    public class ExportJPEGClass : ExportBase { }
    public class ExportBMPClass : ExportBase { }
    public class ExportPNGClass : ExportBase { }
    public class ExportGIFClass : ExportBase { }
    public class ExportTIFFClass : ExportBase { }
    public class ExportEMFClass : ExportBase { }
    public class ExportPDFClass : ExportBase { }
    public class ExportAIClass : ExportBase { }
    public class ExportSVGClass : ExportBase { }

    public interface IPrintAndExport
    {
        void Export(IActiveView view, IExport export, double outputResolution, bool clipToGraphicsExtent, ITrackCancel trackCancel);
        void Print(IActiveView view, IPrinter printer, int tile, bool clipToGraphicsExtent, ITrackCancel trackCancel);
    }

    public class PrintAndExport : IPrintAndExport
    {
        /// <summary>
        /// Only StartExporting is called and the view, resolution and other arguments are ignored,
        /// so with these exporters this always throws, while ArcObjects draws the view into the
        /// export.
        /// </summary>
        public void Export(IActiveView view, IExport export, double outputResolution, bool clipToGraphicsExtent, ITrackCancel trackCancel) => export.StartExporting();
        public void Print(IActiveView view, IPrinter printer, int tile, bool clipToGraphicsExtent, ITrackCancel trackCancel) => printer.StartPrinting(null, 0);
    }
    public class PrintAndExportClass : PrintAndExport { }

    public interface IPaper
    {
        void Attach(int hDevMode, int hDevNames);
        void QueryPaperSize(out double width, out double height);
        string PrinterName { get; }
    }

    /// <summary>An attached paper is A4 in inches.</summary>
    public class Paper : IPaper
    {
        /// <summary>
        /// Both handles are ignored, so the size never follows the printer's settings as it does in
        /// ArcObjects.
        /// </summary>
        public void Attach(int hDevMode, int hDevNames) { }
        public void QueryPaperSize(out double width, out double height) { width = 8.27; height = 11.69; }
        /// <summary>
        /// Always empty, where ArcObjects gives the attached printer's name.
        /// </summary>
        public string PrinterName => "";
    }
    public class PaperClass : Paper { }

    public interface IPrinter
    {
        IPaper Paper { get; set; }
        short Resolution { get; }
        IEnvelope PrintableBounds { get; }
        void QueryPaperSize(out double width, out double height);
        int StartPrinting(IEnvelope pixelBounds, int hWnd);
        void FinishPrinting();
    }

    public class EmfPrinter : IPrinter
    {
        public IPaper Paper { get; set; } = new Paper();
        public short Resolution => 300;
        public IEnvelope PrintableBounds { get { Paper.QueryPaperSize(out double w, out double h); return new EnvelopeClass(0.25, 0.25, w - 0.25, h - 0.25); } }
        public void QueryPaperSize(out double width, out double height) => Paper.QueryPaperSize(out width, out height);
        public int StartPrinting(IEnvelope pixelBounds, int hWnd) => throw new COMException("Printing needs the map renderer, which the ArcGIS stand-in does not have.");
        public void FinishPrinting() { }
    }
    public class EmfPrinterClass : EmfPrinter { }
}
