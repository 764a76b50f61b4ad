// Stand-in for the graphic elements, map frames and map surrounds (legend, north arrow, scale bar) of
// ESRI.ArcGIS.Carto: they keep their geometry, symbol and settings. Nothing is drawn.
using System;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IElement
    {
        IGeometry Geometry { get; set; }
        bool Locked { get; set; }
    }

    public interface IElementProperties
    {
        string Name { get; set; }
        string Type { get; set; }
        object CustomProperty { get; set; }
    }
    public interface IElementProperties2 : IElementProperties { }
    public interface IElementProperties3 : IElementProperties2 { }

    public interface ITextElement
    {
        string Text { get; set; }
        ITextSymbol Symbol { get; set; }
        bool ScaleText { get; set; }
    }

    public interface ILineElement { ILineSymbol Symbol { get; set; } }
    public interface IMarkerElement { IMarkerSymbol Symbol { get; set; } }
    public interface IFillShapeElement { IFillSymbol Symbol { get; set; } }

    public abstract class ElementBase : IElement, IElementProperties3
    {
        public IGeometry Geometry { get; set; }
        public bool Locked { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public object CustomProperty { get; set; }
    }

    public class TextElement : ElementBase, ITextElement
    {
        public string Text { get; set; }
        public ITextSymbol Symbol { get; set; } = new TextSymbol();
        public bool ScaleText { get; set; }
    }
    public class TextElementClass : TextElement { }

    public class LineElement : ElementBase, ILineElement
    {
        public ILineSymbol Symbol { get; set; } = new SimpleLineSymbol();
    }
    public class LineElementClass : LineElement { }

    public class MarkerElement : ElementBase, IMarkerElement
    {
        public IMarkerSymbol Symbol { get; set; } = new SimpleMarkerSymbol();
    }
    public class MarkerElementClass : MarkerElement { }

    public class FillShapeElement : ElementBase, IFillShapeElement
    {
        public IFillSymbol Symbol { get; set; } = new SimpleFillSymbol();
    }
    public class PolygonElement : FillShapeElement { }
    public class PolygonElementClass : PolygonElement { }
    public class RectangleElement : FillShapeElement { }
    public class RectangleElementClass : RectangleElement { }
    public class CircleElement : FillShapeElement { }
    public class CircleElementClass : CircleElement { }

    public interface IBorder { double Gap { get; set; } }
    public interface ISymbolBorder : IBorder
    {
        ILineSymbol LineSymbol { get; set; }
        short CornerRounding { get; set; }
    }
    public class SymbolBorder : ISymbolBorder
    {
        public double Gap { get; set; }
        public ILineSymbol LineSymbol { get; set; } = new SimpleLineSymbol();
        public short CornerRounding { get; set; }
    }
    public class SymbolBorderClass : SymbolBorder { }

    public interface IFrameElement
    {
        IBorder Border { get; set; }
        object Object { get; }
    }

    public interface IMapSurround
    {
        string Name { get; set; }
        IMap Map { get; set; }
    }

    public interface IMapSurroundFrame : IFrameElement
    {
        IMapSurround MapSurround { get; set; }
        IMapFrame MapFrame { get; set; }
    }

    public interface IMapFrame : IFrameElement
    {
        IMap Map { get; set; }
        esriExtentTypeEnum ExtentType { get; set; }
        IMapSurroundFrame CreateSurroundFrame(UID clsid, object optionalStyle);
    }

    public class MapFrame : ElementBase, IMapFrame
    {
        public IMap Map { get; set; }
        public IBorder Border { get; set; }
        public object Object => Map;
        public esriExtentTypeEnum ExtentType { get; set; }

        /// <summary>Makes the surround named by the uid ("esriCarto.Legend", "esriCarto.MarkerNorthArrow", "esriCarto.*ScaleBar").</summary>
        public IMapSurroundFrame CreateSurroundFrame(UID clsid, object optionalStyle)
        {
            string name = clsid?.Value as string ?? "";
            IMapSurround surround;
            if (name.EndsWith("Legend")) surround = new Legend();
            else if (name.EndsWith("NorthArrow")) surround = new MarkerNorthArrow();
            else if (name.EndsWith("ScaleBar")) surround = new ScaleBar();
            else if (name.EndsWith("ScaleText")) surround = new ScaleText();
            else throw new ArgumentException("Unknown map surround: " + name);
            surround.Map = Map;
            return new MapSurroundFrame { MapFrame = this, MapSurround = surround };
        }
    }
    public class MapFrameClass : MapFrame { }

    public class MapSurroundFrame : ElementBase, IMapSurroundFrame
    {
        public IMapSurround MapSurround { get; set; }
        public IMapFrame MapFrame { get; set; }
        public IBorder Border { get; set; }
        public object Object => MapSurround;
    }
    public class MapSurroundFrameClass : MapSurroundFrame { }

    public abstract class MapSurroundBase : IMapSurround
    {
        public string Name { get; set; }
        public IMap Map { get; set; }
    }

    public interface ILegendFormat
    {
        ITextSymbol TitleSymbol { get; set; }
        bool ShowTitle { get; set; }
    }
    public class LegendFormat : ILegendFormat
    {
        public ITextSymbol TitleSymbol { get; set; } = new TextSymbol();
        public bool ShowTitle { get; set; } = true;
    }
    public class LegendFormatClass : LegendFormat { }

    public interface ILegend : IMapSurround
    {
        string Title { get; set; }
        ILegendFormat Format { get; set; }
    }
    public class Legend : MapSurroundBase, ILegend
    {
        public string Title { get; set; } = "Legend";
        public ILegendFormat Format { get; set; } = new LegendFormat();
    }
    public class LegendClass : Legend { }

    public interface INorthArrow : IMapSurround { double Size { get; set; } }
    public interface IMarkerNorthArrow : INorthArrow { IMarkerSymbol MarkerSymbol { get; set; } }
    public class MarkerNorthArrow : MapSurroundBase, IMarkerNorthArrow
    {
        public double Size { get; set; } = 24;
        public IMarkerSymbol MarkerSymbol { get; set; } = new SimpleMarkerSymbol();
    }
    public class MarkerNorthArrowClass : MarkerNorthArrow { }

    public interface IScaleBar : IMapSurround
    {
        esriVertPosEnum LabelPosition { get; set; }
        void UseMapSettings();
        double Division { get; set; }
        short Divisions { get; set; }
        short Subdivisions { get; set; }
        string UnitLabel { get; set; }
        double UnitLabelGap { get; set; }
        esriScaleBarPos UnitLabelPosition { get; set; }
        esriUnits Units { get; set; }
    }
    public class ScaleBar : MapSurroundBase, IScaleBar
    {
        public esriVertPosEnum LabelPosition { get; set; }
        public void UseMapSettings() { if (Map != null) Units = Map.DistanceUnits; }
        public double Division { get; set; }
        public short Divisions { get; set; }
        public short Subdivisions { get; set; }
        public string UnitLabel { get; set; }
        public double UnitLabelGap { get; set; }
        public esriScaleBarPos UnitLabelPosition { get; set; }
        public esriUnits Units { get; set; }
    }
    public class AlternatingScaleBar : ScaleBar { }
    public class AlternatingScaleBarClass : AlternatingScaleBar { }

    public interface IScaleText : IMapSurround { string Text { get; } }
    public class ScaleText : MapSurroundBase, IScaleText
    {
        public string Text => Map == null ? "" : "1:" + Map.MapScale.ToString("0");
    }
    public class ScaleTextClass : ScaleText { }
}
