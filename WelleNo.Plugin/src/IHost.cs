/*
 * Contract for the application host. It exposes the plugin provider and a settable plugin
 * configuration, raises loading and loaded events plus integer progress, and starts with Run on a
 * given configuration.
 */
using WelleNo.Plugin.Models;
using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 主机
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// 插件提供程序
        /// </summary>
        IPluginProvider PluginProvider { get; }

        /// <summary>
        /// 插件配置
        /// </summary>
        PluginConfig PluginConfig { get; set; }

        event EventHandler Loading;
        event EventHandler Loaded;
        event EventHandler<int> ProgressChanged;

        void Run(PluginConfig uiConfig);
    }
}
