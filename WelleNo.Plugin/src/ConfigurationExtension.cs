/*
 * Registers one IConfigDiscoverer implementation as transient: AddConfigurationGen1 maps it to
 * ConfigDiscoverer and AddConfigurationGen2 maps it to ConfigDiscoverer2. Each returns the same
 * collection for chaining.
 */
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    public static class ConfigurationExtension
    {

        public static IPluginCollection AddConfigurationGen1(this IPluginCollection plugins)
        {
            plugins.AddTransient<IConfigDiscoverer, ConfigDiscoverer>();

            return plugins;
        }

        public static IPluginCollection AddConfigurationGen2(this IPluginCollection plugins)
        {
            plugins.AddTransient<IConfigDiscoverer, ConfigDiscoverer2>();

            return plugins;
        }
    }
}
