using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WelleNo.Plugin;
using WelleNo.Tests.Business;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens1
{
    [Collection("DbHelper.DbInfo")]
    public class LanguageSwitchTests
    {
        /// <summary>
        /// The language switch (a ribbon command that also relabels the map page) writes App:Language
        /// into the settings source read from appsettings.json, which the next start uses; the file
        /// keeps its other settings.
        /// </summary>
        [Fact]
        public void SwitchWritesAppLanguageIntoAppSettings_OtherKeysKept()
        {
            using (var host = new GaltaTecHost())
            {
                var json = Path.Combine(host.Folder, "appsettings.json");
                File.Copy(BusinessDb.RepoFile("WelleNo.Shell", "Configs", "appsettings.json"), json);
                var setting = host.Get<ISetting>().AddJsonFile(json);

                setting.Sources
                    .FirstOrDefault(p => p.Source.ToString().EndsWith("appsettings.json", StringComparison.OrdinalIgnoreCase))
                    .Set("App:Language", "en");

                Assert.Equal("en", setting.Get("App:Language"));
                var saved = JObject.Parse(File.ReadAllText(json));
                Assert.Equal("en", (string)saved["App"]["Language"]);
                Assert.Equal("GeoChemMaster", (string)saved["App"]["SystemName"]);
                Assert.Equal(5000, (int)saved["ELK"]["LogstashTcpPort"]);
            }
        }
    }
}
