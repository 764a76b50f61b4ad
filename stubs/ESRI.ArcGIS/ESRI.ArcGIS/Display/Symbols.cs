// Stand-in for the colours and symbols of ESRI.ArcGIS.Display: they keep what the code sets; nothing is drawn.
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public enum esriSimpleFillStyle { esriSFSSolid = 0, esriSFSNull = 1, esriSFSHollow = 1, esriSFSHorizontal = 2, esriSFSVertical = 3 }
    public enum esriSimpleLineStyle { esriSLSSolid = 0, esriSLSDash = 1, esriSLSDot = 2, esriSLSNull = 5 }
    public enum esriSimpleMarkerStyle { esriSMSCircle = 0, esriSMSSquare = 1, esriSMSCross = 2, esriSMSX = 3, esriSMSDiamond = 4 }
    public enum esriIPictureType { esriIPictureBitmap = 0, esriIPictureEMF = 1, esriIPictureGIF = 2, esriIPictureJPG = 3, esriIPicturePNG = 4 }
    public enum esriTextHorizontalAlignment { esriTHALeft = 0, esriTHACenter = 1, esriTHARight = 2 }

    public interface IColor
    {
        int RGB { get; set; }
        byte Transparency { get; set; }
        bool NullColor { get; set; }
    }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    /// <summary>RGB packs red in the low byte: R + G*256 + B*65536.</summary>
    public class RgbColor : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int RGB
        {
            get => Red + Green * 256 + Blue * 65536;
            set { Red = value & 0xFF; Green = (value >> 8) & 0xFF; Blue = (value >> 16) & 0xFF; }
        }
        public byte Transparency { get; set; } = 255;
        public bool NullColor { get; set; }
    }
    public class RgbColorClass : RgbColor { }

    public interface ISymbol
    {
        int ROP2 { get; set; }
    }

    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public interface ISimpleLineSymbol : ILineSymbol
    {
        esriSimpleLineStyle Style { get; set; }
    }

    public interface IFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public interface ISimpleFillSymbol : IFillSymbol
    {
        esriSimpleFillStyle Style { get; set; }
    }

    public interface IMarkerSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
        double Angle { get; set; }
    }

    public interface ISimpleMarkerSymbol : IMarkerSymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
        bool Outline { get; set; }
    }

    public interface IPictureMarkerSymbol : IMarkerSymbol
    {
        void CreateMarkerSymbolFromFile(esriIPictureType type, string filename);
        string FileName { get; }
    }

    public interface ITextSymbol : ISymbol
    {
        IColor Color { get; set; }
        stdole.IFontDisp Font { get; set; }
        double Size { get; set; }
        string Text { get; set; }
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        double Angle { get; set; }
    }

    public abstract class SymbolBase : ISymbol
    {
        public int ROP2 { get; set; }
    }

    public class SimpleLineSymbol : SymbolBase, ISimpleLineSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public double Width { get; set; } = 1;
        public esriSimpleLineStyle Style { get; set; }
    }
    public class SimpleLineSymbolClass : SimpleLineSymbol { }
    public interface ICartographicLineSymbol : ILineSymbol { }
    public class CartographicLineSymbol : SimpleLineSymbol, ICartographicLineSymbol { }
    public class CartographicLineSymbolClass : CartographicLineSymbol { }

    public class SimpleFillSymbol : SymbolBase, ISimpleFillSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public ILineSymbol Outline { get; set; } = new SimpleLineSymbol();
        public esriSimpleFillStyle Style { get; set; }
    }
    public class SimpleFillSymbolClass : SimpleFillSymbol { }

    public class SimpleMarkerSymbol : SymbolBase, ISimpleMarkerSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public double Size { get; set; } = 8;
        public double Angle { get; set; }
        public esriSimpleMarkerStyle Style { get; set; }
        public bool Outline { get; set; }
    }
    public class SimpleMarkerSymbolClass : SimpleMarkerSymbol { }

    public class PictureMarkerSymbol : SymbolBase, IPictureMarkerSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public double Size { get; set; } = 8;
        public double Angle { get; set; }
        public string FileName { get; private set; }
        /// <summary>
        /// The picture type is ignored and the file is only checked for existence, never read, so
        /// any existing file is accepted. ArcObjects loads the picture from the file and fails on a
        /// file it cannot read as a picture.
        /// </summary>
        public void CreateMarkerSymbolFromFile(esriIPictureType type, string filename)
        {
            if (!System.IO.File.Exists(filename))
                throw new System.IO.FileNotFoundException("Picture file not found", filename);
            FileName = filename;
        }
    }
    public class PictureMarkerSymbolClass : PictureMarkerSymbol { }

    public class TextSymbol : SymbolBase, ITextSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public stdole.IFontDisp Font { get; set; } = new stdole.StdFont();
        public double Size { get => (double)Font.Size; set => Font.Size = (decimal)value; }
        public string Text { get; set; }
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        public double Angle { get; set; }
    }
    public class TextSymbolClass : TextSymbol { }
}
