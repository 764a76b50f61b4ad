using WelleNo.Controls.Models;
using WelleNo.Plugin;
using System;

namespace WelleNo.Controls
{
    /// <summary>
    /// 配置
    /// </summary>
    public static class PropertyGridExtensions
    {
        /// <summary>
        /// PropertyGrid 配置
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IPluginCollection AddPropertyGridConfig(this IPluginCollection plugins, Action<PropertyGridOptions> action)
        {
            // The action runs inside PropertyGridOptions.Build, so the settings go to that static
            // options type, not to the plugin collection.
            PropertyGridOptions.Build(config => action(config));
            return plugins;
        }

        /// <summary>
        /// PropertyGrid 配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="plugins"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IPluginCollection AddPropertyGridConfig<T>(this IPluginCollection plugins, Action<PropertyGridOptions<T>> action) where T : class
        {
            // Same as the non-generic overload, but configures the options kept for type T only;
            // the collection is returned unchanged so calls can be chained.
            PropertyGridOptions<T>.Build(config => action(config));
            return plugins;
        }

    }
}
