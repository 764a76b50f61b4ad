// Stand-in for the enumerations of ESRI.ArcGIS.Geometry that the code uses.
namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Only some members appear; ArcObjects also defines segment types such as esriGeometryLine.
    /// </summary>
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryMultipoint = 2,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5,
        esriGeometryPath = 6,
        esriGeometryAny = 7,
        esriGeometryMultiPatch = 9,
        esriGeometryRing = 11,
        esriGeometryBag = 17
    }

    public enum esriGeometryDimension
    {
        esriGeometryNoDimension = 0,
        esriGeometry0Dimension = 1,
        esriGeometry1Dimension = 2,
        esriGeometry2Dimension = 4,
        esriGeometry25Dimension = 5,
        esriGeometry3Dimension = 6
    }
}
