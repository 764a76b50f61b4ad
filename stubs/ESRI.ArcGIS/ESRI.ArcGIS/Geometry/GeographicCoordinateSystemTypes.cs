// Stand-in for ESRI.ArcGIS.Geometry.esriSRGeoCSType: the well-known ids of the geographic coordinate
// systems the code names.
namespace ESRI.ArcGIS.Geometry
{
    public enum esriSRGeoCSType
    {
        esriSRGeoCS_WGS1984 = 4326
    }
}
