/*
 * Collects plugin registrations, host event callbacks and middleware, then builds an app host from
 * them. The constructor seeds the collection with default configuration, the builder itself and
 * the shared middleware engine. Build picks the last registered IPluginProvider implementation and
 * builds it. It then optionally loads the extra assemblies listed by discovered config files and
 * passes their Startup, Config and Init classes to UseConfig. If those changed the provider
 * choice, it builds the provider again, and it attaches the stored callbacks to the new host's
 * events. Callbacks given to ConfigHost and the ConfigPath value are read only inside Build, so
 * they must be set before it is called.
 */
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.DIReflection;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WelleNo.Plugin.Middleware;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 插件建造者
    /// </summary>
    public class AppHostBuilder : IAppHostBuilder
    {
        /// <summary>
        /// 插件集合
        /// </summary>
        protected IPluginCollection Plugins { get; }

        /// <summary>
        /// 外部程序集配置扫描的物理路径
        /// </summary>
        public string ConfigPath { get; set; }

        /// <summary>
        /// 插件建造者
        /// </summary>
        public AppHostBuilder() : this(null) { }

        /// <summary>
        /// Callbacks from ConfigHost are held here until Build attaches them to the host it
        /// creates, so any added after Build are never attached.
        /// </summary>
        private readonly List<Action<object, EventArgs>> hostCompletedEvents = new List<Action<object, EventArgs>>();
        private readonly List<Action<object, EventArgs>> hostStartEvents = new List<Action<object, EventArgs>>();
        /// <summary>
        /// Each callback keeps its requested status so that Build can route it to the matching host
        /// event.
        /// </summary>
        private readonly List<KeyValuePair<HostRunStatus, Action<object, EventArgs>>> hostStatusEvents = new List<KeyValuePair<HostRunStatus, Action<object, EventArgs>>>();
        /// <summary>
        /// A single engine instance is registered as a singleton and also fed by Use, so middleware
        /// added later still reaches whatever resolves the engine.
        /// </summary>
        private readonly MiddlewareEngine middlewareEngine = new MiddlewareEngine();
        /// <summary>
        /// 插件建造者
        /// </summary>
        public AppHostBuilder(IPluginCollection plugins)
        {
            // This is the default scan root that Build hands to the config discoverer; callers may
            // overwrite it before Build.
            this.ConfigPath = AppDomain.CurrentDomain.BaseDirectory;
            // A null argument, as passed by the parameterless constructor, gets a fresh
            // collection.
            if (plugins == null)
            {
                this.Plugins = new PluginCollection();
            }
            else
            {
                this.Plugins = plugins;
            }
            this.Plugins.AddDefaultConfig();
            // Registering the builder lets plugins resolve IAppHostBuilder and reach this same
            // instance.
            this.Plugins.AddSingleton<IAppHostBuilder>(this);
            this.Plugins.AddSingleton(middlewareEngine);
        }

        /// <summary>
        /// 构建启动者
        /// </summary>
        /// <returns>启动者提供者</returns>
        public virtual IHost Build()
        {
            // LastOrDefault makes the most recent registration win. Instance registrations with a
            // null ImplementationType fail IsAssignableFrom and are skipped. If nothing matches,
            // providerType is null and BuildProvider falls back to PluginProvider.
            var providerType = this.Plugins.LastOrDefault(p => typeof(IPluginProvider).IsAssignableFrom(p.ImplementationType))?.ImplementationType;

            var pluginProvider = this.BuildProvider(providerType);

            // The built provider is registered so that services can resolve it.
            this.Plugins.AddSingleton(pluginProvider);


            #region 程序集配置
            if (HostBuilderOptions.Current.IsExtraAssemblyImportEnabled)
            {
                // A null result, when no discoverer is registered, skips the whole assembly
                // import.
                var configDiscoverer = pluginProvider.Get<IConfigDiscoverer>();
                if (configDiscoverer != null)
                {
                    configDiscoverer.ConfigPath = this.ConfigPath;

                    //需要插件支持
                    configDiscoverer.Find().ToList()
                        .Select(p => p.Read()).ForEach(c =>
                        {
                            c.PluginAssemblies.ForEach(p =>
                            {
                                // An empty Path means the app base directory: Path "" with Name
                                // "a.dll" gives BaseDirectory\a.dll. Files that do not exist are
                                // skipped without logging.
                                var dll = Path.Combine(string.IsNullOrEmpty(p.Path) ? AppDomain.CurrentDomain.BaseDirectory : p.Path, p.Name);
                                if (!File.Exists(dll))
                                    return;
                                try
                                {
                                    var ass = Assembly.LoadFrom(dll);
                                    HostOptions.Current.Log($"[{DateTime.Now}][AppHostBuilder][Build][Load Assembly][Completed] {dll}");
                                    //查找启动类
                                    ass.GetTypes()
                                        .Where(t => t.IsClass)
                                        .Where(t => t.Name.StartsWith("Startup", StringComparison.OrdinalIgnoreCase)
                                        || t.Name.StartsWith("Config", StringComparison.OrdinalIgnoreCase)
                                        ||t.Name.StartsWith("Init", StringComparison.OrdinalIgnoreCase))
                                        .ForEach(t => this.UseConfig(t));
                                }
                                catch (Exception ex)
                                {
                                    HostOptions.Current.Log($"[{DateTime.Now}][AppHostBuilder][Build][Load Assembly][Failed] {ex.Message} dll:{dll}");
                                }
                            });
                        });
                }
            }
            #endregion

            // A startup class may ask for another provider (009's AddAspectIntercept), so the last
            // choice is built again once they have run, and the host is created with it.
            var lastProviderType = this.Plugins.LastOrDefault(p => typeof(IPluginProvider).IsAssignableFrom(p.ImplementationType))?.ImplementationType;
            // The comparison is against the type of the instance actually built. If activation
            // earlier fell back to PluginProvider, the types differ and BuildProvider is attempted
            // again.
            if (lastProviderType != pluginProvider.GetType())
                this.Plugins.AddSingleton(pluginProvider = this.BuildProvider(lastProviderType));
            var host = new AppHost(pluginProvider);
            #region 主程序加载事件注入
            // Each stored callback gets its own wrapping handler, added in registration order.
            this.hostStartEvents.ForEach(p =>
            {
                host.Loading += (s, e) => { p(s, e); };
            });
            this.hostCompletedEvents.ForEach(p =>
            {
                host.Loaded += (s, e) => { p(s, e); };
            });
            this.hostStatusEvents.ForEach(p =>
            {
                EventHandler handler = (s, e) => { p.Value(s, e); };
                // Statuses outside these five cases get no handler and are silently dropped.
                switch (p.Key)
                {
                    case HostRunStatus.Initialized: host.Initialized += handler; break;
                    case HostRunStatus.Inited: host.Inited += handler; break;
                    case HostRunStatus.Running: host.Running += handler; break;
                    case HostRunStatus.AppStarted: host.AppStarted += handler; break;
                    case HostRunStatus.Stopping: host.Stopping += handler; break;
                }
            });
            #endregion
            return host;
        }

        /// <summary>
        /// 配置插件集合
        /// </summary>
        /// <param name="action">可使用 pluginservices的扩展方法来配置</param>
        public IAppHostBuilder ConfigPlugin(Action<IPluginCollection> action)
        {
            // A null action is ignored and the builder is still returned for chaining.
            if (action != null) action(this.Plugins);
            return this;
        }

        /// <summary>
        /// 配置界面构建者
        /// </summary>
        /// <param name="controlBuilder">自定义界面构建者</param>
        public IAppHostBuilder ConfigApp(Func<IControlBuilder> controlBuilder)
        {
            if (controlBuilder != null)
            {
                // The factory runs immediately rather than at Build, and a null result throws.
                this.Plugins.AddSingleton(controlBuilder.Invoke() ?? throw new ArgumentNullException("返回值不能为null"));
            }
            return this;
        }

        #region IAppHostBuilder 接口实现
        /// <summary>
        /// 使用中间件
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public IAppHostBuilder Use(Func<RequestHandler, RequestHandler> func)
        {
            middlewareEngine.Add(func);
            return this;
        }
        /// <summary>
        /// 配置Host
        /// </summary>
        /// <param name="hostRunStatus"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public IAppHostBuilder ConfigHost(HostRunStatus hostRunStatus, Action<object, EventArgs> action)
        {
            // Start and Completed become the host's Loading and Loaded events in Build; every
            // other status is kept with its key for the switch there.
            switch (hostRunStatus)
            {
                case HostRunStatus.Start:
                    this.hostStartEvents.Add(action);
                    break;
                case HostRunStatus.Completed:
                    this.hostCompletedEvents.Add(action);
                    break;
                default:
                    this.hostStatusEvents.Add(new KeyValuePair<HostRunStatus, Action<object, EventArgs>>(hostRunStatus, action));
                    break;
            }
            return this;
        }
        #endregion
        /// <summary>
        /// 生成插件提供者
        /// </summary>
        /// <param name="providerType"></param>
        /// <returns></returns>
        private IPluginProvider BuildProvider(Type providerType)
        {
            IPluginProvider provider = null; ;
            // PluginProvider itself is built directly. Other types are created by
            // DependencyInjectionActivator over a temporary PluginProvider, so their constructor
            // parameters resolve from the registrations made so far.
            if (providerType != null && providerType != typeof(PluginProvider))
            {
                try
                {
                    var activator = new DependencyInjectionActivator(new PluginProvider(this.Plugins));
                    provider = activator.CreateTypeInstance(providerType) as IPluginProvider;
                }
                catch (Exception)
                {
                }
            }

            // An activation failure, or a created object that is not an IPluginProvider, leaves
            // provider null and falls back here.
            if (provider == null)
            {
                provider = new PluginProvider(this.Plugins);
            }

            return provider;
        }
    }
}
