using System;
using System.IO;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    /// <summary>
    /// The host's options (dependency injection, host log, AOP registry, log folder) are process-wide,
    /// so the tests of this part run one after another.
    /// </summary>
    [CollectionDefinition("WelleNo.Plugin")]
    public class PluginCollectionDefinition
    {
    }

    internal static class PluginTestHost
    {
        /// <summary>
        /// A builder as the program makes it (AppHost.CreateDefaultBuilder with the default registrations)
        /// and its plugin collection. Build() itself creates the WPF host, which does not load under Mono.
        /// </summary>
        public static AppHostBuilder CreateBuilder(out IPluginCollection plugins)
        {
            var builder = AppHost.CreateDefaultBuilder();
            IPluginCollection collection = null;
            builder.ConfigPlugin(p => collection = p);
            plugins = collection;
            return builder;
        }

        public static string TempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welleno-plugin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
