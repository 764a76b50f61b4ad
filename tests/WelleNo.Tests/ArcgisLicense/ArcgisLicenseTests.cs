/*
 * Loading the ArcGIS license with no product set must throw an exception whose message starts with
 * the failure prefix, and it must leave AlreadyInitialized false.
 */
using System;
using WelleNo.Arcgis.License;
using Xunit;

namespace WelleNo.Tests.ArcgisLicense
{
    public class ArcgisLicenseTests
    {
        [Fact]
        public void LoadLicense_WithoutProduct_Refuses()
        {
            var ex = Assert.Throws<Exception>(() => ArcgisCodeLicense.LoadLicense());
            Assert.StartsWith("ArcGIS授权失败:", ex.Message);
            Assert.False(ArcgisCodeLicense.AlreadyInitialized);
        }
    }
}
