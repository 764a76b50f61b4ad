/*
 * Pairs an RgbColorClass and an ISymbol with their colorsign and symbolsign strings. The
 * four-argument constructor sets all four; the empty one leaves them null until they are assigned.
 */
using ESRI.ArcGIS.Display;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class symbolClass
    {

     public   string colorsign { get; set; }
        public string symbolsign { get; set; }

        public RgbColorClass color { get; set; }
        
        public ISymbol symbol { get; set; }

        public symbolClass(string colorsign, RgbColorClass color, string symbolsign, ESRI.ArcGIS.Display.ISymbol symbol)
        {
            this.colorsign=colorsign;
            this.symbolsign = symbolsign;
            this.color = color;
            this.symbol = symbol;
        }

        public symbolClass()
        {


        }

    }
}
