// Stand-in for ESRI.ArcGIS.RuntimeManager and ESRI.ArcGIS.ProductCode (ArcGIS Version assembly).
// No ArcGIS runtime is installed: binding always fails.
namespace ESRI.ArcGIS
{
    public enum ProductCode
    {
        Engine,
        Desktop,
        Server
    }

    public static class RuntimeManager
    {
        public static bool Bind(ProductCode productCode)
        {
            return false;
        }
    }
}
