// Stand-in for the older exporter of ESRI.ArcGIS.Output (IExporter, JpegExporter): like the export
// classes, exporting needs the map renderer and reports that it cannot run.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Output
{
    public interface IExporter
    {
        string ExportFileName { get; set; }
        short Resolution { get; set; }
        IEnvelope PixelBounds { get; set; }
        int StartExporting();
        void FinishExporting();
    }

    public class JpegExporter : IExporter
    {
        public string ExportFileName { get; set; }
        public short Resolution { get; set; } = 96;
        public IEnvelope PixelBounds { get; set; }
        public int StartExporting() => throw new COMException("Exporting needs the map renderer, which the ArcGIS stand-in does not have.");
        public void FinishExporting() { }
    }
}
