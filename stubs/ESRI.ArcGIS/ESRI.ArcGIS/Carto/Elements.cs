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
        void Activate(IDisplay display);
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
        /// <summary>
        /// The body is empty in this stub; in ArcObjects, Activate prepares the element for drawing
        /// on the display.
        /// </summary>
        public void Activate(IDisplay display) { }
    }

    public class TextElement : ElementBase, ITextElement
    {
        public string Text { get; set; }
        public ITextSymbol Symbol { get; set; } = new TextSymbol();
        public bool ScaleText { get; set; }
        public string FontName { get; set; }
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
            // This stub matches only the end of a ProgID string and ignores optionalStyle. For
            // example, "esriCarto.AlternatingScaleBar" ends in "ScaleBar" and gives a plain
            // ScaleBar, and any other surround, or a uid given as a GUID, throws
            // ArgumentException. ArcObjects creates the exact class that the uid names and applies
            // the style when one is given.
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

    public class MapSurroundFrame : ElementBase, IMapSurroundFrame, IFrameProperties
    {
        public IBackground Background { get; set; }
        public IShadow Shadow { get; set; }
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
        esriRectanglePosition TitlePosition { get; set; }
        double TitleGap { get; set; }
        double GroupGap { get; set; }
        double HorizontalItemGap { get; set; }
        double HeadingGap { get; set; }
        double TextGap { get; set; }
        double VerticalPatchGap { get; set; }
        double LayerNameGap { get; set; }
    }
    public class LegendFormat : ILegendFormat
    {
        public esriRectanglePosition TitlePosition { get; set; }
        public double TitleGap { get; set; }
        public double GroupGap { get; set; }
        public double HorizontalItemGap { get; set; }
        public double HeadingGap { get; set; }
        public double TextGap { get; set; }
        public double VerticalPatchGap { get; set; }
        public double LayerNameGap { get; set; }
        public ITextSymbol TitleSymbol { get; set; } = new TextSymbol();
        public bool ShowTitle { get; set; } = true;
    }
    public class LegendFormatClass : LegendFormat { }

    public interface ILegend : IMapSurround
    {
        int ItemCount { get; }
        ILegendItem this[int index] { get; }
        string Title { get; set; }
        ILegendFormat Format { get; set; }
    }
    public class Legend : MapSurroundBase, ILegend2
    {
        /// <summary>
        /// Items come only from AddItem in this stub; the ArcObjects legend makes its items from
        /// the map's layers.
        /// </summary>
        private readonly System.Collections.Generic.List<ILegendItem> items = new System.Collections.Generic.List<ILegendItem>();
        public bool ScaleSymbols { get; set; }
        public bool FlowRight { get; set; }
        public int ItemCount => items.Count;
        public ILegendItem this[int index] => items[index];
        public void AddItem(ILegendItem item) => items.Add(item);
        public void ClearItems() => items.Clear();
        /// <summary>Every item takes the column count.</summary>
        public void AdjustColumns(short columns) { foreach (var i in items) i.Columns = columns; }
        public string Title { get; set; } = "Legend";
        public ILegendFormat Format { get; set; } = new LegendFormat();
    }
    public class LegendClass : Legend { }

    public interface INorthArrow : IMapSurround
    {
        double Size { get; set; }
        IColor Color { get; set; }
        double CalibrationAngle { get; set; }
    }
    public interface IMarkerNorthArrow : INorthArrow { IMarkerSymbol MarkerSymbol { get; set; } }
    public class MarkerNorthArrow : MapSurroundBase, IMarkerNorthArrow
    {
        public double Size { get; set; } = 24;
        public IMarkerSymbol MarkerSymbol { get; set; } = new SimpleMarkerSymbol();
        public IColor Color { get; set; } = new RgbColor();
        public double CalibrationAngle { get; set; }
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
        esriScaleBarFrequency LabelFrequency { get; set; }
        double LabelGap { get; set; }
        ITextSymbol LabelSymbol { get; set; }
        IColor BarColor { get; set; }
        double BarHeight { get; set; }
        esriScaleBarResizeHint ResizeHint { get; set; }
    }
    public interface IScaleMarks
    {
        esriScaleBarFrequency MarkFrequency { get; set; }
        esriVertPosEnum MarkPosition { get; set; }
        double DivisionMarkHeight { get; set; }
        double SubdivisionMarkHeight { get; set; }
    }
    public class ScaleBar : MapSurroundBase, IScaleBar, IScaleMarks
    {
        public esriScaleBarFrequency LabelFrequency { get; set; }
        public double LabelGap { get; set; }
        public ITextSymbol LabelSymbol { get; set; } = new TextSymbol();
        public IColor BarColor { get; set; } = new RgbColor();
        public double BarHeight { get; set; }
        public esriScaleBarResizeHint ResizeHint { get; set; }
        public esriScaleBarFrequency MarkFrequency { get; set; }
        public esriVertPosEnum MarkPosition { get; set; }
        public double DivisionMarkHeight { get; set; }
        public double SubdivisionMarkHeight { get; set; }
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

    public interface IScaleText : IMapSurround
    {
        string Text { get; }
        esriScaleTextStyleEnum Style { get; set; }
        INumberFormat NumberFormat { get; set; }
        ITextSymbol Symbol { get; set; }
        esriUnits PageUnits { get; set; }
        esriUnits MapUnits { get; set; }
        string PageUnitLabel { get; set; }
        string MapUnitLabel { get; set; }
    }
    public interface IScaleText2 : IScaleText { string Separator { get; set; } }
    public class ScaleText : MapSurroundBase, IScaleText2
    {
        public esriScaleTextStyleEnum Style { get; set; }
        public INumberFormat NumberFormat { get; set; } = new NumericFormat();
        public ITextSymbol Symbol { get; set; } = new TextSymbol();
        public esriUnits PageUnits { get; set; }
        public esriUnits MapUnits { get; set; }
        /// <summary>The unit labels follow the unit names unless set.</summary>
        public string PageUnitLabel { get => pageUnitLabel ?? PageUnits.ToString().Replace("esri", ""); set => pageUnitLabel = value; }
        public string MapUnitLabel { get => mapUnitLabel ?? MapUnits.ToString().Replace("esri", ""); set => mapUnitLabel = value; }
        public string Separator { get; set; } = ":";
        private string pageUnitLabel, mapUnitLabel;
        /// <summary>
        /// In this stub this is always the "1:" form with the map scale rounded, so 24000.4 gives
        /// "1:24000", whatever Style, NumberFormat or Separator hold; with no map it is empty. The
        /// ArcObjects scale text is formatted by those settings.
        /// </summary>
        public string Text => Map == null ? "" : "1:" + Map.MapScale.ToString("0");
    }
    public class ScaleTextClass : ScaleText { }
}
