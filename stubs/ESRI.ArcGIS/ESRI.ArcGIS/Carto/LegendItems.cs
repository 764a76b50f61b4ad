// Stand-in for the legend items, legend classes, frame properties and scale bar settings of
// ESRI.ArcGIS.Carto: they hold what the code sets and reads back; nothing is drawn.
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Carto
{
    public enum esriRectanglePosition { esriRectangleTop = 0, esriRectangleBottom = 1, esriRectangleLeft = 2, esriRectangleRight = 3 }

    public enum esriScaleBarFrequency
    {
        esriScaleBarNone = 0,
        esriScaleBarOne = 1,
        esriScaleBarMajorDivisions = 2,
        esriScaleBarDivisions = 3,
        esriScaleBarDivisionsAndFirstMidpoint = 4,
        esriScaleBarDivisionsAndFirstSubdivisions = 5,
        esriScaleBarDivisionsAndSubdivisions = 6
    }

    public enum esriScaleBarResizeHint { esriScaleBarFixed = 0, esriScaleBarAutoDivision = 1, esriScaleBarAutoDivisions = 2, esriScaleBarCompromiseValueAndNumber = 3 }

    public enum esriScaleTextStyleEnum { esriScaleTextAbsolute = 0, esriScaleTextRelative = 1 }

    public interface ILegend2 : ILegend
    {
        bool ScaleSymbols { get; set; }
        bool FlowRight { get; set; }
        void AddItem(ILegendItem item);
        void ClearItems();
        void AdjustColumns(short columns);
    }

    public interface ILinePatch { }
    public interface IAreaPatch { }

    public interface ILegendClassFormat
    {
        double PatchHeight { get; set; }
        double PatchWidth { get; set; }
        ILinePatch LinePatch { get; set; }
        IAreaPatch AreaPatch { get; set; }
        ITextSymbol DescriptionSymbol { get; set; }
        ITextSymbol LabelSymbol { get; set; }
    }

    public class LegendClassFormat : ILegendClassFormat
    {
        public double PatchHeight { get; set; } = 14;
        public double PatchWidth { get; set; } = 28;
        public ILinePatch LinePatch { get; set; }
        public IAreaPatch AreaPatch { get; set; }
        public ITextSymbol DescriptionSymbol { get; set; } = new TextSymbol();
        public ITextSymbol LabelSymbol { get; set; } = new TextSymbol();
    }

    public class LegendClassFormatClass : LegendClassFormat { }

    public interface ILegendItem
    {
        ILayer Layer { get; set; }
        short Columns { get; set; }
        bool NewColumn { get; set; }
        bool ShowDescriptions { get; set; }
        ILegendClassFormat LegendClassFormat { get; set; }
        ITextSymbol HeadingSymbol { get; set; }
    }

    public class HorizontalLegendItem : ILegendItem
    {
        public ILayer Layer { get; set; }
        public short Columns { get; set; } = 1;
        public bool NewColumn { get; set; }
        public bool ShowDescriptions { get; set; }
        public ILegendClassFormat LegendClassFormat { get; set; } = new LegendClassFormat();
        public ITextSymbol HeadingSymbol { get; set; } = new TextSymbol();
    }

    public class HorizontalLegendItemClass : HorizontalLegendItem { }

    public interface ILegendClass
    {
        ISymbol Symbol { get; set; }
        string Label { get; set; }
        string Description { get; set; }
    }

    public interface ILegendGroup
    {
        string Heading { get; set; }
        int ClassCount { get; }
        ILegendClass get_Class(int index);
    }

    public interface IBackground { }
    public interface IShadow { }

    public interface IFrameProperties
    {
        IBorder Border { get; set; }
        IBackground Background { get; set; }
        IShadow Shadow { get; set; }
    }

    public interface IViewRefresh
    {
        bool ProgressiveDrawing { get; set; }
        void RefreshItem(object item);
    }
}
