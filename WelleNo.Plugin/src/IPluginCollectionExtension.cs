/*
 * Extension methods that fill an IPluginCollection with PluginDescriptor entries, each pairing a
 * requested type with an implementation type and either a ready instance or a Singleton or
 * Transient lifetime. The Add overloads check their arguments and append descriptors; apart from
 * instances passed in, nothing is constructed until a provider resolves the descriptor. The
 * assembly and DLL overloads scan for classes and register each one as itself, returning the batch
 * they added. The Remove overloads delete descriptors by instance, full type name or assignable
 * type, and AddDefaultConfig registers the default settings, provider, bindings, control builders
 * and mapper in one call.
 */
using WelleNo.Plugin.ControlBuilder;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.DIReflection;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using WelleNo.Plugin.SettingSource;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WelleNo.Plugin
{
    public static class IPluginCollectionExtension
    {
        /// <summary>
        /// Registers an existing object. The key depends on how TPlugin is bound: a call that binds
        /// it to object keys the descriptor by the instance's runtime type, any other TPlugin
        /// becomes the key with the runtime type as implementation. For example, AddDefaultConfig's
        /// plugins.AddSingleton(plugins) binds TPlugin to IPluginCollection, so the collection can
        /// later be resolved as IPluginCollection.
        /// </summary>
        public static IPluginCollection AddSingleton<TPlugin>(this IPluginCollection services, TPlugin instance) where TPlugin : class
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (instance is null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // A descriptor that holds an instance is handed out as is by the provider and is never
            // constructed or replaced.
            if (typeof(TPlugin) == typeof(object))
                services.Add(new PluginDescriptor(instance.GetType(), instance));
            else
            {
                services.Add(new PluginDescriptor(typeof(TPlugin), instance.GetType(), instance));
            }

            return services;
        }
        /// <summary>
        /// Uses type as both the lookup type and the implementation type, so the instance is found
        /// only through type or types related to it by assignment.
        /// </summary>
        public static IPluginCollection AddSingleton(this IPluginCollection services, Type type, object instance)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (instance is null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            services.Add(new PluginDescriptor(type, instance));
            return services;
        }


        /// <summary>
        /// Only a type pair is stored; the provider constructs implType on first resolution and
        /// keeps that object for later requests.
        /// </summary>
        public static IPluginCollection AddSingleton(this IPluginCollection services, Type type, Type implType)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (implType is null)
            {
                throw new ArgumentNullException(nameof(implType));
            }

            services.Add(new PluginDescriptor(type, implType, Lifetime.Singleton));
            return services;
        }

        public static IPluginCollection AddSingleton(this IPluginCollection services, Type interfaceType, Type type, object instance)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (instance is null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            services.Add(new PluginDescriptor(interfaceType, type, instance));
            return services;
        }
        /// <summary>
        /// Registers TPlugin as its own implementation, so it is resolved by its concrete type or
        /// by a base type or interface it is assignable to.
        /// </summary>
        public static IPluginCollection AddSingleton<TPlugin>(this IPluginCollection services) where TPlugin : class
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(typeof(TPlugin), typeof(TPlugin), Lifetime.Singleton));
            return services;
        }

        public static IPluginCollection AddSingleton<TPlugin, TImplementation>(this IPluginCollection services)
            where TPlugin : class
            where TImplementation : TPlugin
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(typeof(TPlugin), typeof(TImplementation), Lifetime.Singleton));
            return services;
        }
        /// <summary>
        /// Registers every class in the assembly that passes needType as a singleton of itself;
        /// with no filter, every class is taken.
        /// </summary>
        public static AssemblyTypeOption AddSingleton(this IPluginCollection services, Assembly assembly, Func<Type, bool> needType = null)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (assembly is null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            if (needType is null)
            {
                needType = (t) => true;
            }

            List<PluginDescriptor> descriptors = new List<PluginDescriptor>();
            // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
            // loaded. IsClass also admits abstract classes, and types whose name begins with "<"
            // are skipped.
            assembly.GetTypes().Where(p => p.IsClass)
                .Where(p => !p.Name.StartsWith("<"))
                .Where(needType)
                .Select(t => new PluginDescriptor(t, t, Lifetime.Singleton)).ForEach(p =>
                 {
                     services.Add(p);
                     descriptors.Add(p);
                 });
            // The returned option carries the collection, only the descriptors added by this call,
            // and their lifetime.
            return new AssemblyTypeOption(services, descriptors, Lifetime.Singleton);
        }

        /// <summary>
        /// File.Exists returns false for a null or empty path, so those fail here with
        /// FileNotFoundException before any load is tried.
        /// </summary>
        public static AssemblyTypeOption AddSingleton(this IPluginCollection services, string dllFile, Func<Type, bool> needType = null)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (!File.Exists(dllFile))
            {
                throw new FileNotFoundException(nameof(dllFile));
            }

            if (needType is null)
            {
                needType = (t) => true;
            }
            // Assembly.LoadFrom loads the file into the load-from context; the scan then runs as
            // in the Assembly overload.
            return AddSingleton(services, Assembly.LoadFrom(dllFile), needType);
        }

        /// <summary>
        /// Same scan as the singleton assembly overload, but each class is registered as Transient,
        /// so every resolution constructs a new object.
        /// </summary>
        public static AssemblyTypeOption AddTransient(this IPluginCollection services, Assembly assembly, Func<Type, bool> needType = null)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            if (assembly is null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            if (needType is null)
            {
                needType = (t) => true;
            }

            List<PluginDescriptor> descriptors = new List<PluginDescriptor>();
            assembly.GetTypes().Where(p => p.IsClass)
                .Where(p => !p.Name.StartsWith("<"))
                .Where(needType)
                .Select(t => new PluginDescriptor(t, t, Lifetime.Transient)).ForEach(p =>
                {
                    services.Add(p);
                    descriptors.Add(p);
                });
            // The option returned here reports Transient for the batch.
            return new AssemblyTypeOption(services, descriptors, Lifetime.Transient);
        }

        public static AssemblyTypeOption AddTransient(this IPluginCollection services, string dllFile, Func<Type, bool> needType = null)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            if (!File.Exists(dllFile))
            {
                throw new FileNotFoundException(nameof(dllFile));
            }
            if (needType is null)
            {
                needType = (t) => true;
            }

            return AddTransient(services, Assembly.LoadFrom(dllFile), needType);
        }
        public static IPluginCollection AddTransient<TPlugin>(this IPluginCollection services) where TPlugin : class
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(typeof(TPlugin), typeof(TPlugin), Lifetime.Transient));
            return services;
        }
        /// <summary>
        /// Registers type as its own transient implementation.
        /// </summary>
        public static IPluginCollection AddTransient(this IPluginCollection services, Type type)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(type, type, Lifetime.Transient));
            return services;
        }
        /// <summary>
        /// Transient mapping from a lookup type to implType, constructed anew on each resolution.
        /// </summary>
        public static IPluginCollection AddTransient(this IPluginCollection services, Type interfaceYype, Type implType)
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(interfaceYype, implType, Lifetime.Transient));
            return services;
        }
        public static IPluginCollection AddTransient<TPlugin, TImplementation>(this IPluginCollection services)
            where TPlugin : class
            where TImplementation : TPlugin
        {
            if (services is null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.Add(new PluginDescriptor(typeof(TPlugin), typeof(TImplementation), Lifetime.Transient));
            return services;
        }

        /// <summary>
        /// Removes every descriptor whose stored instance is this object, compared by reference
        /// with ==.
        /// </summary>
        public static IPluginCollection Remove(this IPluginCollection plugins, object singletonInstance)
        {
            // ToList takes a snapshot first, so removing from the collection does not disturb the
            // enumeration that found the matches.
            plugins.Where(p => p.ImplementationInstance == singletonInstance).ToList().ForEach(p =>
            {
                plugins.Remove(p);
            });
            return plugins;
        }

        /// <summary>
        /// Matches on either the lookup type or the implementation type, so a full name removes the
        /// registrations made for that class and those made under that interface.
        /// </summary>
        public static IPluginCollection Remove(this IPluginCollection plugins, string typeFullName)
        {
            plugins.Where(p => p.InterfaceType.FullName == typeFullName || p.ImplementationType.FullName == typeFullName).ToList().ForEach(p =>
            {
                plugins.Remove(p);
            });
            return plugins;
        }

        /// <summary>
        /// Removes descriptors whose lookup type is type itself or any type assignable to it. For
        /// example, Remove(typeof(IControlBuilder)) drops all of the builder registrations made in
        /// AddDefaultConfig.
        /// </summary>
        public static IPluginCollection Remove(this IPluginCollection plugins, Type type)
        {
            plugins.Where(p => type.IsAssignableFrom(p.InterfaceType)).ToList().ForEach(p =>
            {
                plugins.Remove(p);
            });
            return plugins;
        }
        /// <summary>
        /// Generic form of the Type overload, matching with the same assignability test.
        /// </summary>
        public static IPluginCollection Remove<T>(this IPluginCollection plugins)
        {
            plugins.Where(p => typeof(T).IsAssignableFrom(p.InterfaceType)).ToList().ForEach(p =>
            {
                plugins.Remove(p);
            });
            return plugins;
        }

        /// <summary>
        /// Registration order matters for single lookups: the provider searches from the newest
        /// descriptor backwards, so of the three IEventHandler singletons a single request gets
        /// CommandMethodBinding, while IEnumerable&lt;IEventHandler&gt; yields all three.
        /// </summary>
        public static IPluginCollection AddDefaultConfig(this IPluginCollection plugins)
        {
            // Registers the collection itself so that anything constructed later, such as
            // PluginProvider below, can receive IPluginCollection.
            plugins.AddSingleton(plugins);

            // The setting sources are loaded now, at registration time, not when ISetting is first
            // resolved.
            Setting setting = new Setting();
            EnvironmentSettingSource envSetting = new EnvironmentSettingSource();
            envSetting.Load();
            setting.Sources.Add(envSetting);
            WpfAppConfigurationSource appConfigSetting = new WpfAppConfigurationSource();
            appConfigSetting.Load();
            setting.Sources.Add(appConfigSetting);
            // Command-line arguments are added after the environment and app configuration
            // sources.
            setting.AddCommandLine(Environment.GetCommandLineArgs(), convertKey: true);

            // The Setting built above is stored as a ready instance, so every ISetting request
            // returns this same object.
            plugins.AddSingleton(typeof(ISetting), setting);
            // Registered by type; the provider is constructed on first request and is a separate
            // object from any provider already built.
            plugins.AddSingleton<IPluginProvider, PluginProvider>();

            plugins.AddLogging();

            // Transient, so each resolution of IPropertyHandler gets a fresh
            // ControlPropertyBinding.
            plugins.AddTransient<IPropertyHandler, ControlPropertyBinding>();
            plugins.AddSingleton<IEventHandler, DataContextEventBinding>();
            plugins.AddSingleton<IEventHandler, WindowEventBinding>();
            plugins.AddSingleton<IEventHandler, CommandMethodBinding>();

            plugins.AddConfigurationGen1();
            plugins.AddTransient<IAppHostBuilder, AppHostBuilder>();
            // All builders share the IControlBuilder key and are transient, so each
            // IEnumerable<IControlBuilder> request constructs a new set.
            plugins.AddTransient<IControlBuilder, BarButtonBuilder>();
            plugins.AddTransient<IControlBuilder, BarButtonGroupBuilder>();
            plugins.AddTransient<IControlBuilder, CheckEditBuilder>();
            plugins.AddTransient<IControlBuilder, ToggleEditBuilder>();
            plugins.AddTransient<IControlBuilder, BarCheckItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarItemSeparatorBuilder>();
            plugins.AddTransient<IControlBuilder, BarSubItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarSplitButtonItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarEditItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarColorEditItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarTrackEditItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarFontEditItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarComboBoxEditItemBuilder>();
            plugins.AddTransient<IControlBuilder, MenuItemBuilder>();
            plugins.AddTransient<IControlBuilder, BarStaticItemBuilder>();
            plugins.AddTransient<IControlBuilder, LayoutPanelBuilder>();
            plugins.AddTransient<IControlBuilder, TabbedGroupBuilder>();
            plugins.AddTransient<IControlBuilder, DocumentGroupBuilder>();
            plugins.AddTransient<IControlBuilder, LayoutGroupBuilder>();
            plugins.AddTransient<IControlBuilder, ProgressBarEditBuilder>();
            plugins.AddTransient<IControlBuilder, UniformGridBuilder>();
            plugins.AddTransient<IControlBuilder, GridBuilder>();
            plugins.AddTransient<IControlBuilder, RibbonMenuBuilder>();
            plugins.AddTransient<IControlBuilder, RibbonPageGroupBuilder>();
            plugins.AddTransient<IControlBuilder, ToolBarControlBuilder>();

            // Registered last here, so it ends up after AddLogging and AddConfigurationGen1 in
            // search order.
            plugins.AddSingleton<IMapper, Mapper>();
            return plugins;
        }
    }
}
