// Stand-in for the Envelope coclass of ESRI.ArcGIS.Geometry, created as new Envelope().
namespace ESRI.ArcGIS.Geometry
{
    public class Envelope : EnvelopeClass { }
}
