/*
 * Configures the host with a fixed set of registrations. It empties the collection, registers the
 * collection itself, then builds settings from environment variables, application configuration
 * and command-line arguments, added in that order. It finally registers the settings object, the
 * provider, logging, property binding, the builder type, the mapper and this builder instance.
 */
using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 应用主机的构造器
    /// </summary>
    public sealed class WebHostBuilder : AppHostBuilder
    {
        public WebHostBuilder() : this(null) { }

        public WebHostBuilder(IPluginCollection list) : base(list)
        {
            IPluginCollection services = this.Plugins;
            // Clearing first drops whatever the collection held after the base constructor, so
            // only the registrations below remain.
            services.Clear();
            services.AddSingleton(services);

            Setting setting = new();
            SettingSource.EnvironmentSettingSource environmentSettingSource = new();
            // Both sources are loaded here, so the values they hold are fixed when the builder is
            // constructed.
            environmentSettingSource.Load();
            setting.Sources.Add(environmentSettingSource);
            SettingSource.WpfAppConfigurationSource appConfigurationSource = new();
            appConfigurationSource.Load();
            setting.Sources.Add(appConfigurationSource);
            setting.AddCommandLine(Environment.GetCommandLineArgs(), true);
            services.AddSingleton(typeof(ISetting), setting);

            services.AddSingleton<PluginProvider>();
            services.AddLogging();
            services.AddTransient<IPropertyHandler, DataBinding.ControlPropertyBinding>();
            services.AddTransient<IAppHostBuilder, WebHostBuilder>();
            services.AddSingleton<IMapper, Mapper>();
            services.AddSingleton(this);
        }
    }
}
