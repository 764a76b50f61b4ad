// Stand-in for the character marker symbol of ESRI.ArcGIS.Display: a marker drawn as one glyph of a font,
// keeping its colour, size, angle and character index; nothing is drawn.
namespace ESRI.ArcGIS.Display
{
    public interface ICharacterMarkerSymbol : IMarkerSymbol
    {
        int CharacterIndex { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
    }

    public class CharacterMarkerSymbol : SymbolBase, ICharacterMarkerSymbol
    {
        public IColor Color { get; set; } = new RgbColor();
        public double Size { get; set; } = 8;
        public double Angle { get; set; }
        public int CharacterIndex { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }
    public class CharacterMarkerSymbolClass : CharacterMarkerSymbol { }
}
