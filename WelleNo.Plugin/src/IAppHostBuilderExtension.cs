using System;
using System.Linq;
using System.Reflection;
using WelleNo.Plugin.DIReflection;

namespace WelleNo.Plugin
{
    public static class IAppHostBuilderExtension
    {
        /// <summary>
        /// Runs a startup class: creates it through the DI activator (constructor arguments such
        /// as ISetting come from the builder's plugins) and calls its
        /// ConfigPlugins(IPluginCollection) and then ConfigAppSettings(IAppHostBuilder). Static,
        /// abstract and open generic classes, and classes with neither method, are skipped.
        /// </summary>
        public static IAppHostBuilder UseConfig(this IAppHostBuilder app, Type configType)
        {
            if (configType == null || !configType.IsClass || configType.IsAbstract || configType.IsGenericTypeDefinition)
                return app;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var configPlugins = configType.GetMethod("ConfigPlugins", flags, null, new[] { typeof(IPluginCollection) }, null);
            var configAppSettings = configType.GetMethod("ConfigAppSettings", flags, null, new[] { typeof(IAppHostBuilder) }, null);
            if (configPlugins == null && configAppSettings == null)
                return app;

            IPluginCollection plugins = null;
            app.ConfigPlugin(p => plugins = p);
            var provider = plugins.LastOrDefault(p => p.ImplementationInstance is IPluginProvider)?.ImplementationInstance as IPluginProvider
                ?? new PluginProvider(plugins);
            var instance = new DependencyInjectionActivator(provider).CreateTypeInstance(configType);
            if (instance == null)
                return app;
            configPlugins?.Invoke(instance, new object[] { plugins });
            configAppSettings?.Invoke(instance, new object[] { app });
            return app;
        }

        /// <summary>
        /// 设置布局配置文件的查找路径
        /// </summary>
        public static IAppHostBuilder UseConfigPath(this IAppHostBuilder app, string configPath)
        {
            app.ConfigPath = configPath;
            return app;
        }

        /// <summary>
        /// 配置主机选项
        /// </summary>
        public static IAppHostBuilder UseHostOptions(this IAppHostBuilder app, Action<HostOptions> option)
        {
            option.Invoke(HostOptions.Current);
            return app;
        }

        /// <summary>
        /// 配置主机构建器选项
        /// </summary>
        public static IAppHostBuilder UseHostBuilderOptions(this IAppHostBuilder app, Action<HostBuilderOptions> option)
        {
            option.Invoke(HostBuilderOptions.Current);
            return app;
        }
    }
}
