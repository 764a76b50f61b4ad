// Stand-in for ESRI.ArcGIS.esriSystem.esriDrawPhase: the phases in which a map draws its layers.
namespace ESRI.ArcGIS.esriSystem
{
    public enum esriDrawPhase
    {
        esriDPGeography = 1,
        esriDPAnnotation = 2,
        esriDPSelection = 4
    }
}
