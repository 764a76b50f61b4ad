/*
 * Layers four setting sources on the ISetting of the default registrations and checks that a
 * source added later overrides the earlier ones for the same key, while keys held by only one
 * source stay readable.
 */
using System.Collections.Generic;
using System.IO;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class SettingTests
    {
        [Fact]
        public void LaterSourcesWinAndKeysGoDownByColon()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            var setting = new PluginProvider(plugins).Get<ISetting>();
            var dir = PluginTestHost.TempFolder();
            var json = Path.Combine(dir, "appsettings.json");
            File.WriteAllText(json, "{ \"App\": { \"Language\": \"zh-CN\", \"About\": { \"Version\": \"1.2\" } }, \"ELK\": { \"LogstashTcpPort\": 5044 } }");
            var ini = Path.Combine(dir, "app.ini");
            // The ini covers a comment line, a section header and a value with spaces around '='
            // and another '=' inside it; the asserts below expect the section and key joined as
            // App:Conn and the value trimmed but kept whole.
            File.WriteAllLines(ini, new[] { "; comment", "[App]", "Language=en-US", "Theme=Light", "Conn = Data Source=a.db" });

            // de-DE goes in first, so the json file added next wins for App:Language with zh-CN,
            // while Only:Memory, which only memory holds, still reads m.
            setting.AddInMemoryCollection(new Dictionary<string, string> { ["App:Language"] = "de-DE", ["Only:Memory"] = "m" });
            setting.AddJsonFile(json);
            Assert.Equal("zh-CN", setting.Get("App:Language"));
            Assert.Equal("1.2", setting.Get("App:About:Version"));
            Assert.Equal(5044, setting.Get<int>("ELK:LogstashTcpPort"));
            Assert.Equal("m", setting.Get("Only:Memory"));

            setting.AddIniFile(ini);
            Assert.Equal("en-US", setting.Get("App:Language"));
            Assert.Equal("Light", setting.Get("App:Theme"));
            Assert.Equal("Data Source=a.db", setting.Get("App:Conn"));

            // Both the -- and the / prefix start a key whose value is the following argument.
            setting.AddCommandLine(new[] { "WelleNo.Shell.exe", "--App:Language", "fr-FR", "/Mode", "demo" });
            Assert.Equal("fr-FR", setting.Get("App:Language"));
            Assert.Equal("demo", setting.Get("Mode"));
            Assert.False(setting.TryGet<string>("Missing:Key", out _));
        }
    }
}
