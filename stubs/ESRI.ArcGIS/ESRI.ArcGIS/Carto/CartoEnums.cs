// Stand-in for the enumerations of ESRI.ArcGIS.Carto that the code uses.
namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase
    {
        esriViewNone = 0,
        esriViewBackground = 1,
        esriViewGeography = 2,
        esriViewGeoSelection = 4,
        esriViewGraphics = 8,
        esriViewGraphicSelection = 16,
        esriViewForeground = 32,
        esriViewGeographySelection = esriViewGeography | esriViewGeoSelection,
        esriViewAll = 255
    }

    public enum esriSelectionResultEnum
    {
        esriSelectionResultNew = 0,
        esriSelectionResultAdd = 1,
        esriSelectionResultSubtract = 2,
        esriSelectionResultAnd = 3,
        esriSelectionResultXOR = 4
    }

    public enum esriVertPosEnum { esriTop = 0, esriAbove = 1, esriOn = 2, esriBelow = 3, esriBottom = 4 }
    public enum esriScaleBarPos { esriScaleBarAbove = 0, esriScaleBarBelow = 1, esriScaleBarBeforeLabels = 2, esriScaleBarAfterLabels = 3, esriScaleBarBeforeBar = 4, esriScaleBarAfterBar = 5, esriScaleBarSuperscript = 6,
        esriScaleBarUpperLeft = 7, esriScaleBarAboveCentered = 8, esriScaleBarUpperRight = 9, esriScaleBarAboveEnds = 10, esriScaleBarAboveRight = 11,
        esriScaleBarBefore = 12, esriScaleBarAfter = 13, esriScaleBarBeforeAndAfter = 14, esriScaleBarBeforeBars = 15, esriScaleBarAfterBars = 16,
        esriScaleBarBeforeAndAfterBars = 17, esriScaleBarLowerLeft = 18, esriScaleBarBelowCentered = 19, esriScaleBarLowerRight = 20, esriScaleBarBelowEnds = 21 }
    public enum esriExtentTypeEnum { esriExtentDefault = 0, esriExtentScale = 1, esriExtentBounds = 2, esriAutoExtentNone = 0 }
}
