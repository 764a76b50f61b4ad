/*
 * Reuses ConfigDiscoverer but reads each found file through Configuration2, built with the same
 * plugin provider.
 */
namespace WelleNo.Plugin
{
    internal sealed class ConfigDiscoverer2 : ConfigDiscoverer
    {
        public ConfigDiscoverer2(IPluginProvider pluginProvider) : base(pluginProvider)
        {
        }

        protected override IConfiguration GetConfiguration(string configFile) => new Configuration2(configFile, this.PluginProvider);
    }
}
