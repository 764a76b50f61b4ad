// Stand-in for ESRI.ArcGIS.esriSystem.IClone: objects that copy themselves.
namespace ESRI.ArcGIS.esriSystem
{
    public interface IClone
    {
        IClone Clone();
    }
}
