/*
 * Holds runtime protection state for the host: the plugin collection it was built with, an
 * optional expiration time and a key-input flag that starts off.
 */
namespace WelleNo.Plugin
{
    using System;
    using System.Management;
    using System.Windows;

    /// <summary>
    /// 程序运行状态参数      
    /// </summary>
    public class AppProtectionOptions
    {
        internal IPluginCollection Plugins { get; }

        internal AppProtectionOptions(IPluginCollection plugins)
        {
            Plugins = plugins;
        }

        internal DateTime? ExpirationTime { get; set; }
        internal bool KeyInputMode { get; set; } = false;
    }
}
