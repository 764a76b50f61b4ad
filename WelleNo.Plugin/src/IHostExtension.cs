/*
 * Extension methods on IHost that start it with a PluginConfig and look up registered instances.
 * Run builds the config in one of two ways: from files found by the registered IConfigDiscoverer,
 * merged with the PluginConfig + operator, or from UiCodeGenFunc, optionally merged with
 * discovered files. It then hands the config to host.Run(PluginConfig). The FindControl overloads
 * search PluginProvider.PluginDescriptors for entries that carry an ImplementationInstance, and
 * the predicate overload filters the collection form by each element's Tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    public static class IHostExtension
    {
        /// <summary>
        /// When non-null, Run takes its config from this function instead of starting from
        /// discovered files.
        /// </summary>
        internal static Func<PluginConfig> UiCodeGenFunc { get; set; }

        /// <summary>
        /// Read only when UiCodeGenFunc is set: true adds the discovered configs on the right of
        /// the generated one.
        /// </summary>
        internal static bool MergeUiConfig { get; set; }

        /// <summary>
        /// 基于程序集查找的方式运行Host
        /// </summary>
        /// <param name="host"></param>
        public static void Run(this IHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
            PluginConfig config = null;
            if (UiCodeGenFunc == null)
            {
                var discoverer = host.PluginProvider.Get<IConfigDiscoverer>();
                if (discoverer == null)
                {
                    host.Run(new PluginConfig());
                    return;
                }
                // Requires an IAppHostBuilder to be registered, because its result is dereferenced
                // without a check; ConfigPath is assigned before Find is called.
                discoverer.ConfigPath = host.PluginProvider.Get<IAppHostBuilder>().ConfigPath;
                // If Find returns no files the host runs on an empty PluginConfig; with several files
                // they are merged left to right with the + operator.
                var configs = discoverer.Find().Select(p => p.Read()).ToList();
                config = configs.Count == 0 ? new PluginConfig() : configs.Aggregate((x, y) => x + y);
            }
            else
            {
                config = UiCodeGenFunc();
                if (MergeUiConfig)
                {
                    var discoverer = host.PluginProvider.Get<IConfigDiscoverer>();
                    if (discoverer != null)
                    {
                        discoverer.ConfigPath = host.PluginProvider.Get<IAppHostBuilder>().ConfigPath;
                        // An empty Find result leaves the generated config as it is.
                        var configs = discoverer.Find().Select(p => p.Read()).ToList();
                        if (configs.Count > 0)
                        {
                            // The generated config stays the left operand: with files A and B the
                            // result is generated + (A + B).
                            config += configs.Aggregate((x, y) => x + y);
                        }
                    }
                }
            }
            host.Run(config);
        }

        /// <summary>
        /// 按照类型查找需要的类型
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static T FindControl<T>(this IHost host) where T : class
        {
            // Collection case, e.g. T = IEnumerable<Button>: the element type Button is taken from
            // the first generic argument. The value returned is the Enumerable.OfType<Button>
            // sequence, so T must be a type that sequence can be cast to.
            if (typeof(T).IsGenericType && typeof(IEnumerable).IsAssignableFrom(typeof(T)))
            {
                var tArgs = typeof(T).GetGenericArguments().First();
                // Matches on the registered InterfaceType, not on the instance's runtime type;
                // descriptors without an instance are skipped.
                var descriptors = host.PluginProvider.PluginDescriptors
                    .Where(p => p.ImplementationInstance != null && tArgs.IsAssignableFrom(p.InterfaceType))
                    .Select(p => p.ImplementationInstance)
                    .ToList();
                var casted = typeof(Enumerable).GetMethod("OfType", BindingFlags.Public | BindingFlags.Static)
                    .MakeGenericMethod(tArgs)
                    .Invoke(null, new object[] { descriptors });
                return (T)casted;
            }
            // Single case: when several registrations match, the last one wins, and no match gives
            // null.
            var control = host.PluginProvider.PluginDescriptors.LastOrDefault(p => p.ImplementationInstance != null && typeof(T).IsAssignableFrom(p.InterfaceType))?.ImplementationInstance;
            return (T)control;
        }

        /// <summary>
        /// 扩展查找
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="host"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static T FindControl<T>(this IHost host, Func<ControlItem, bool> func) where T : DependencyObject
        {
            var controls = host.FindControl<IEnumerable<T>>();
            return controls.FirstOrDefault(p =>
            {
                // Elements whose Tag is not a ControlItem never reach func; the first element func
                // accepts is returned, or null.
                if (!(DataBinding.ExpressionAccessor.GetValue(p, "Tag") is ControlItem uiItem))
                {
                    return false;
                }
                return func(uiItem);
            });
        }

    }
}
