// Stand-in for the licence enumerations of ESRI.ArcGIS.esriSystem.
namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>
    /// Only three product codes and three extension codes are defined here, fewer than the
    /// ArcObjects enumerations hold.
    /// </summary>
    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeEngine = 10,
        esriLicenseProductCodeEngineGeoDB = 20,
        esriLicenseProductCodeAdvanced = 50
    }

    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCode3DAnalyst = 1,
        esriLicenseExtensionCodeNetwork = 2,
        esriLicenseExtensionCodeSpatialAnalyst = 3
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable = 10,
        esriLicenseNotLicensed = 20,
        esriLicenseUnavailable = 30,
        esriLicenseFailure = 40,
        esriLicenseAlreadyInitialized = 50,
        esriLicenseNotInitialized = 60,
        esriLicenseCheckedOut = 70,
        esriLicenseCheckedIn = 80
    }
}
