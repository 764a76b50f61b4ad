/*
 * Holds the plugin collection into which logging extension methods register logger services.
 */
namespace WelleNo.Plugin
{
    sealed class LoggerBuilder : ILoggerBuilder
    {
        public IPluginCollection Plugins { get; }

        public LoggerBuilder(IPluginCollection plugins)
        {
            this.Plugins = plugins;
        }
    }
}
