/*
 * Checks that the config discoverer from the default registrations returns only the layout files
 * lying directly in its ConfigPath, in name order, and nothing when that folder does not exist.
 */
using System.IO;
using System.Linq;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class ConfigDiscovererTests
    {
        [Fact]
        public void FindsTheLayoutFilesInTheConfigFolder()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            var discoverer = new PluginProvider(plugins).Get<IConfigDiscoverer>();
            var dir = PluginTestHost.TempFolder();
            File.WriteAllText(Path.Combine(dir, "b-layout.xml"), "<PluginConfig><RibbonMenus/></PluginConfig>");
            File.WriteAllText(Path.Combine(dir, "a-layout.xml"), "<PluginConfig/>");
            File.WriteAllText(Path.Combine(dir, "DataSourceCollection.xml"), "<DataSources/>");
            File.WriteAllText(Path.Combine(dir, "appsettings.json"), "{}");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "c-layout.xml"), "<PluginConfig/>");

            discoverer.ConfigPath = dir;
            // Only file names are compared, since the temp folder differs on each run; the
            // data-source file, the json file and the layout under sub are all expected to be left
            // out.
            var found = discoverer.Find().Select(c => Path.GetFileName(c.ConfigPath)).ToArray();

            Assert.Equal(new[] { "a-layout.xml", "b-layout.xml" }, found);
            discoverer.ConfigPath = Path.Combine(dir, "missing");
            Assert.Empty(discoverer.Find());
        }
    }
}
