/*
 * Checks that GeoDbConnectionHelper splits a semicolon-separated KEY=VALUE string into its seven
 * properties, and that a value holding an equals sign is kept whole.
 */
using WelleNo.Arcgis.Core.DataServer;
using Xunit;

namespace WelleNo.Tests.ArcgisCore
{
    public class GeoDbConnectionHelperTests
    {
        [Fact]
        public void ParseConnectionString_ReadsEveryKey()
        {
            var helper = new GeoDbConnectionHelper();

            helper.ParseConnectionString("SERVER=127.0.0.1;PORT=5432;SERVICE=sde;DATABASE=welleno;USER=welleno;PASSWORD=secret;VERSION=sde.DEFAULT");

            Assert.Equal("127.0.0.1", helper.Server);
            Assert.Equal("5432", helper.Port);
            Assert.Equal("sde", helper.Service);
            Assert.Equal("welleno", helper.Database);
            Assert.Equal("welleno", helper.User);
            Assert.Equal("secret", helper.Password);
            Assert.Equal("sde.DEFAULT", helper.Version);
        }

        [Fact]
        public void ParseConnectionString_KeepsAnEqualsSignInThePassword()
        {
            var helper = new GeoDbConnectionHelper();

            // Only the first equals sign of each pair separates key from value, so the password
            // keeps its inner one.
            helper.ParseConnectionString("SERVER=127.0.0.1;USER=welleno;PASSWORD=se=cret;VERSION=sde.DEFAULT");

            Assert.Equal("se=cret", helper.Password);
        }
    }
}
