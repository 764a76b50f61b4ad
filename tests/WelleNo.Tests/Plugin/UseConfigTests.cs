/*
 * Checks that UseConfig, given a class with ConfigPlugins and ConfigAppSettings, constructs it
 * with the provider's ISetting and calls both methods in that order, so the registration and the
 * config path it sets reach the builder; StartupPage, which has neither method, is expected never
 * to be constructed.
 */
using System.Collections.Generic;
using System.Linq;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class UseConfigTests
    {
        /// <summary>
        /// Static because UseConfig creates the Startup instances itself; the test clears it first,
        /// since the list outlives each run.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public class StartupMarker { }

        public class Startup
        {
            private readonly ISetting setting;
            public Startup(ISetting setting) { this.setting = setting; }

            public void ConfigPlugins(IPluginCollection plugins)
            {
                Calls.Add("plugins:" + (setting != null));
                plugins.AddSingleton(new StartupMarker());
            }

            public void ConfigAppSettings(IAppHostBuilder app)
            {
                Calls.Add("app");
                app.UseConfigPath("/tmp/welleno-configs");
            }
        }

        public class StartupPage
        {
            public StartupPage() { Calls.Add("page"); }
        }

        [Fact]
        public void RunsAStartupClassesTwoMethodsInOrder()
        {
            Calls.Clear();
            var builder = PluginTestHost.CreateBuilder(out var plugins);

            builder.UseConfig(typeof(Startup)).UseConfig(typeof(StartupPage));

            Assert.Equal(new[] { "plugins:True", "app" }, Calls);
            Assert.Contains(plugins, d => d.ImplementationInstance is StartupMarker);
            Assert.Equal("/tmp/welleno-configs", builder.ConfigPath);
        }
    }
}
