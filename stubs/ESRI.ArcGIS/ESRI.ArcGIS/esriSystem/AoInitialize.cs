// Stand-in for IAoInitialize / AoInitialize(Class) of ESRI.ArcGIS.esriSystem.
// No ArcGIS product is installed or licensed here, so every product and extension is reported
// unavailable and Initialize never checks a licence out. There is no key or setting that changes this.
namespace ESRI.ArcGIS.esriSystem
{
    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
        esriLicenseStatus Initialize(esriLicenseProductCode productCode);
        esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode);
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode);
        esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode);
        void Shutdown();
    }

    public class AoInitialize : IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus Initialize(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseNotInitialized;
        }

        public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseCheckedIn;
        }

        public void Shutdown()
        {
        }
    }

    public class AoInitializeClass : AoInitialize
    {
    }
}
