/*
 * Checks that SecurityHelper's string encryption hides text containing non-ASCII characters and
 * restores it unchanged, gives the same output for the same input, and that Md5Sum returns a
 * lowercase hex digest.
 */
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.Utility
{
    public class SecurityHelperTests
    {
        [Fact]
        public void EncryptedTextDecryptsBackAndHidesThePlainText()
        {
            const string json = "{\"DbType\":7,\"DbPath\":\"C:\\\\数据\\\\GeoChemMaster.db\"}";
            var encrypted = SecurityHelper.SEncryptString(json);
            Assert.DoesNotContain("GeoChemMaster", encrypted);
            Assert.Equal(json, SecurityHelper.SDecryptString(encrypted));
            Assert.Equal(encrypted, SecurityHelper.SEncryptString(json));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SecurityHelper.Md5Sum("abc"));
        }
    }
}
