// Stand-in for ESRI.ArcGIS.ADF.COMSupport OLE: turns a .NET font into an OLE font.
using System.Drawing;

namespace ESRI.ArcGIS.ADF.COMSupport
{
    public static class OLE
    {
        public static object GetIFontDispFromFont(Font font) => new stdole.StdFont
        {
            Name = font.Name,
            Size = (decimal)font.SizeInPoints,
            Bold = font.Bold,
            Italic = font.Italic,
            Underline = font.Underline
        };
    }
}
