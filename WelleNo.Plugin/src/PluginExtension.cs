/*
 * Extension methods that set up an application's plugin collection and host builder. They scan
 * assemblies for view and service types, install a dispatcher-level unhandled-exception handler
 * with a filter chain, and configure localization, themes, ribbon and docking controls, background
 * threads, single-instance checks and key-file protection. Some methods act at once on
 * Application.Current.MainWindow or on instances already in the collection. Others defer their
 * work through ConfigPlugin or ConfigHost callbacks that run later, at a given host status. Static
 * fields carry state between calls: the exception filters and handler feed the dispatcher handler,
 * the theme timer and window list drive theme propagation, and a thread map tracks hosted
 * services. AddUnhandledException must run before either UseUnhandledExceptionFilter overload,
 * because those throw while the filter list is null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Middleware;
using WelleNo.Plugin.Models;
using WelleNo.Plugin.Protection;

namespace WelleNo.Plugin
{
    /// <summary>
    /// All static fields below are process-wide, so repeated calls share or overwrite the same
    /// state rather than keeping per-host copies.
    /// </summary>
    public static class PluginExtension
    {
        /// <summary>
        /// Filter chain read by Current_DispatcherUnhandledException. It stays null until
        /// AddUnhandledException creates it, and each later call to that method replaces every
        /// filter added so far.
        /// </summary>
        private static List<Func<Exception,bool>> exceptionFilter;
        /// <summary>
        /// Set by UseUnhandledException; when present it takes over from the default logging for
        /// exceptions that no filter claimed.
        /// </summary>
        private static Action<Exception> handleException;
        /// <summary>
        /// 添加MVVM基础组件：扫描当前项目下的ViewModel和Service->ViewModel/Service添加为全局组件，服务/转换器被添加为Transient生命周期，因为MVVM开发时难免会使用有状态的services
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddMvvm(this IPluginCollection plugins)
        {
            // Needs a main window already assigned, because the root namespace is taken from that
            // window's type.
            var appnamespace=Application.Current.MainWindow.GetType().Namespace;
            if (appnamespace.Contains("."))
            {
                // Drops the last segment, e.g. "MyApp.Views" becomes "MyApp", so sibling
                // assemblies such as "MyApp.Services" also match; a namespace with no dot is used
                // unchanged.
                appnamespace = appnamespace.Substring(0, appnamespace.LastIndexOf('.'));
            }
            // Ordinal prefix match on the full names of assemblies already loaded into the domain;
            // an assembly that is not loaded yet is not scanned.
            AppDomain.CurrentDomain.GetAssemblies().Where(p=>p.FullName.StartsWith(appnamespace, StringComparison.Ordinal)).ForEach(p =>
            {
                plugins.AddMvvm(p);
            });

            return plugins;
        }

        public static IPluginCollection AddMvvm(this IPluginCollection plugins, Assembly assembly)
        {
            // Selection is by substring of the full type name, so ".View" also matches
            // ".ViewModel" and ".Views"; these types register as transient under their own type.
            plugins.AddTransient(assembly, t => t.FullName.Contains(".View") || t.FullName.Contains(".Page") || t.FullName.Contains(".Shell"));
            // Services and converters are also exposed under their implemented interfaces, so
            // consumers can resolve them by interface.
            plugins.AddTransient(assembly, t => t.FullName.Contains(".Service")||t.FullName.Contains(".Converter")).AsImplementedInterfaces();

            return plugins;
        }

        //consoleapp wpf窗口的鼠标键盘消息会卡住，网友建议的解决方法在前台窗口的发生线程，不在wpf窗口所在线程，不清楚是否还有影响
        /// <summary>
        /// 添加Win32兼容性
        /// </summary>
        /// <param name="plugins"></param>
        public static void AddWin32Compatibility(this IPluginCollection plugins)
        {
            // Only descriptors that hold an existing DockLayoutManager instance are changed, so
            // call this after the layout manager is registered; descriptors registered by type
            // alone are skipped.
            plugins.Where(p=>p.ImplementationInstance!=null&&typeof(DockLayoutManager).IsAssignableFrom(p.ImplementationType)).Select(p=>p.ImplementationInstance as DockLayoutManager).ForEach(p=>
            {
                p.FloatingMode = FloatingMode.Desktop;
                p.EnableWin32Compatibility = true;
            });
        }

        /// <summary>
        /// 添加全局未处理异常处理组件
        /// </summary>
        /// <param name="a"></param>
        public static void AddUnhandledException(this IPluginCollection a)
        {
            exceptionFilter = new List<Func<Exception, bool>>();
            // Built-in first filter: a MiddlewareInterruptException anywhere in the chain is
            // logged and then treated as handled.
            exceptionFilter.Add(exp =>
            {
                if (typeof(MiddlewareInterruptException).IsAssignableFrom(exp.GetType()))
                {
                    AppHost.Current.PluginProvider.Get<ILogger>().Error($"[{exp.Source}][MiddlewareEngine][中间件管道因异常强制中断] 原因：{exp.Message}");
                    return true;
                }
                return false;
            });

            // Removing before adding keeps a single subscription even when this method runs more
            // than once.
            Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        public static void UseUnhandledException(this IAppHostBuilder a, Action<Exception> action)
        {
            // Only one handler is kept; the last call wins.
            handleException = action;
        }

        public static void UseUnhandledExceptionFilter<TException>(this IAppHostBuilder a)where TException:Exception
        {
            if (exceptionFilter == null)
                throw new InvalidOperationException("调用此方法前，请先为IPluginCollection调用AddUnhandledException扩展方法添加异常处理组件");
                // The filter matches TException and its subclasses, and the dispatcher handler
                // applies it to each inner exception as well.
                exceptionFilter.Add(e =>
            {
                return typeof(TException).IsAssignableFrom(e.GetType());
            });
        }

        /// <summary>
        /// Unlike the generic overload, this one accepts any predicate, and it is added after the
        /// ones already registered.
        /// </summary>
        public static void UseUnhandledExceptionFilter(this IAppHostBuilder a, Func<Exception, bool> filter)
        {
            if (exceptionFilter == null)
                throw new InvalidOperationException("调用此方法前，请先为IPluginCollection调用AddUnhandledException扩展方法添加异常处理组件");
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            exceptionFilter.Add(filter);
        }

        /// <summary>
        /// Every dispatcher exception is marked handled, so the application keeps running; the
        /// exception is then claimed by a filter, passed to the user handler, or logged.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            var exp= e.Exception;

            // Filters run in registration order. Each filter tests the outer exception, then every
            // InnerException down the chain, and the first true ends all handling. E.g. a wrapper
            // around a MiddlewareInterruptException is claimed by the built-in filter on its
            // second pass.
            foreach(var item in exceptionFilter)
            {
                // Reset to the outermost exception so that every filter walks the full chain.
                exp = e.Exception;
                do
                {
                    if (item.Invoke(exp))
                        return;
                    exp=exp.InnerException;
                }
                while (exp != null);
            }

            exp = e.Exception;

            if (handleException != null)
            {
                // The user handler receives only the outermost exception; walking inner exceptions
                // is left to it.
                handleException.Invoke(exp);
                return;
            }

            var logger = AppHost.Current?.PluginProvider.Get<ILogger>();
            // The default path logs the outer exception and each inner one, with one Error call
            // per level.
            do
            {
                logger.Error(exp);
                exp = exp.InnerException;
            }
            while (exp != null);
        }

        public static IPluginCollection AddLocalization(this IPluginCollection plugins, IEnumerable<ResourceDictionary> langs)
        {
            // The localization object is built now from the given dictionaries and registered as a
            // singleton; the property handler is transient.
            plugins.AddSingleton<ILocalization>(new Localization(langs));
            plugins.AddTransient<IPropertyHandler, LocalizationPropertyHandler>();
            return plugins;
        }

        public static IAppHostBuilder UseLocalization(this IAppHostBuilder app,Action<LocalizationOption> action)
        {
            var op = new LocalizationOption();
            action.Invoke(op);
            // Checked before the callback is registered, so a missing language code fails at
            // configuration time.
            if (String.IsNullOrEmpty(op.DefaultLanguageCode))
                throw new ArgumentNullException(nameof(op.DefaultLanguageCode));
            // The language switch waits until the host reaches Completed, when ILocalization from
            // AddLocalization can be resolved through the provider.
            app.ConfigHost(HostRunStatus.Completed, (s, e) =>
            {
                (s as IHost).PluginProvider.Get<ILocalization>().ChangeLocalization(op.DefaultLanguageCode);
            });
            return app;
        }

        /// <summary>
        /// 主窗口关闭后立即结束当前进程
        /// </summary>
        /// <param name="app"></param>
        public static IPluginCollection AddQuickShutdown(this IPluginCollection app)
        {
            // The close hook is attached only if a main window exists at call time; otherwise this
            // method does nothing.
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null)
            {
                mainWindow.Closed += (s, e) =>
                {
                    try
                    {
                        // Killing the process ends it at once, so other windows and threads stop
                        // with it; any failure to kill is ignored.
                        Process.GetCurrentProcess().Kill();
                    }
                    catch (Exception)
                    {
                    }
                };
            }
            return app;
        }

        /// <summary>
        /// 关闭额外程序集导入和宿主日志以加快启动
        /// </summary>
        /// <param name="app"></param>
        public static IPluginCollection AddQuickStartup(this IPluginCollection app)
        {
            //HostBuilderOptions.Current是线程静态字段，应该从Host里的配置中获取
            var config = (app.LastOrDefault(p=>p.ImplementationInstance!=null && p.ImplementationInstance is AppHostBuilder).ImplementationInstance as AppHostBuilder);
            // Applied to the last AppHostBuilder instance found in the collection: extra assembly
            // import is turned off here, and host log receiving on the next line.
            config.UseHostBuilderOptions(p => p.IsExtraAssemblyImportEnabled = false);
            config.UseHostOptions(p => p.IsReceivedHostLog = false);
            return app;
        }


        /// <summary>
        /// 配置依赖注入选项
        /// </summary>
        /// <returns></returns>
        public static IAppHostBuilder UseDependencyInjection(this IAppHostBuilder app, Action<DependencyInjectionOption> option)
        {
            // The callback mutates the shared DependencyInjectionOption.Current, so the settings
            // apply process-wide and a later call can overwrite earlier values.
            option.Invoke(DependencyInjectionOption.Current);
            return app;
        }
        /// <summary>
        /// 配置数据绑定选项
        /// </summary>
        /// <param name="app"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseDataBinding(this IAppHostBuilder app, Action<DataBindingOptions> option)
        {
            // Same pattern on the shared DataBindingOptions.Current.
            option.Invoke(DataBindingOptions.Current);
            return app;
        }
        /// <summary>
        /// Wpf窗口资源自动生成开关
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        [Obsolete("请使用UseControlAutoGenerator扩展方法代替")]
        public static IAppHostBuilder UseWindowAutoGenerator(this IAppHostBuilder app,  Action<ControlAutoGeneratorOption> option)
        {
            // Mutates the same ControlAutoGeneratorOption.Current as UseControlAutoGenerator, so
            // the two methods have the same effect.
            option.Invoke(ControlAutoGeneratorOption.Current);
            return app;
        }
        /// <summary>
        /// Wpf 窗口和用户控件自动生成器开关
        /// </summary>
        public static IAppHostBuilder UseControlAutoGenerator(this IAppHostBuilder app, Action<ControlAutoGeneratorOption> option)
        {
            // AddSingletonWindowChecker also goes through this method to attach its Creating hook.
            option.Invoke(ControlAutoGeneratorOption.Current);
            return app;
        }
        public static IAppHostBuilder UseTheme(this IAppHostBuilder app, DefaultTheme theme, bool globalWindowEnabled = false)
        {
            // The enum member's name is used to look up the Theme field of the same name.
            var themeName = Enum.GetName(typeof(DefaultTheme), theme);
            return UseTheme(app, themeName, globalWindowEnabled);
        }
        public static IAppHostBuilder UseTheme(this IAppHostBuilder app, string themeName, bool globalWindowEnabled = false)
        {
            // A null name falls back to "Office2019Colorful".
            themeName = themeName ?? "Office2019Colorful";
            var window = Application.Current.MainWindow;

            // Reflects over public static fields of type Theme and matches names
            // case-insensitively, e.g. "office2019colorful" finds Theme.Office2019Colorful.
            var theme = typeof(Theme).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(t => t.FieldType == typeof(Theme))
                .ToList()
                .FirstOrDefault(p => p.Name.Equals(themeName, StringComparison.OrdinalIgnoreCase));

            // An unknown name leaves both the theme and the timer state as they were.
            if (theme != null)
                app.UseTheme(theme.GetValue(null) as Theme, globalWindowEnabled);

            return app;
        }

        public static IAppHostBuilder UseTheme(this IAppHostBuilder app, Action<ThemeOptions> action)
        {
            // Requires Mono.Cecil.dll in the application base directory before any palette work
            // starts.
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"Mono.Cecil.dll")))
                throw new InvalidOperationException("无法找到Mono.Cecil模块，请使用nuget安装Mono.Cecil");
            ThemeOptions op = new ThemeOptions();
            action.Invoke(op);
            var custompalette = new ThemePalette("CustomPalette1");
            // The three backstage colours are set first and the CustomColor entries after them, so
            // a CustomColor entry with one of those keys overrides it.
            custompalette.SetColor("Backstage.Window.Background", op.WindowBackground);
            custompalette.SetColor("Backstage.HoverBackground", op.HoverBackground);
            custompalette.SetColor("Backstage.SelectionBackground", op.SelectionBackground);
            op.CustomColor.ForEach(kv =>
            {
                custompalette.SetColor(kv.Key, kv.Value);
            });
            // The custom palette is layered over Office2019Colorful and registered, so the
            // resulting theme can be applied by instance below.
            var themex = Theme.CreateTheme(custompalette, Theme.Office2019Colorful);
            Theme.RegisterTheme(themex);
            return app.UseTheme(themex, op.IsGlobalWindowEnabled);
        }

        public static IAppHostBuilder UseTheme(this IAppHostBuilder app,Theme theme, bool globalWindowEnabled = false)
        {
            // A null theme falls back to Office2019Colorful.
            theme = theme?? Theme.Office2019Colorful;

            // Only the main window gets the theme directly; other windows receive it from the
            // timer when globalWindowEnabled is true.
            ThemeManager.SetTheme(Application.Current.MainWindow, theme);

            if (globalWindowEnabled)
            {
                StartThemeTimer();
            }
            else
            {
                // Passing false stops and discards any timer started by an earlier call.
                StopThemeTimer();
            }
            return app;
        }
        public static IAppHostBuilder UseRibbon(this IAppHostBuilder app, Action<RibbonControl> option)
        {
            // Runs later through ConfigPlugin; only instances whose type is exactly RibbonControl
            // are passed to the callback, so subclasses are skipped.
            return app.ConfigPlugin(plugins => 
            {
                foreach (var item in plugins.Where(p=>p.ImplementationInstance!=null&&p.ImplementationInstance.GetType()==typeof(RibbonControl)))
                {
                    var ribbon = item.ImplementationInstance as RibbonControl;
                    option.Invoke(ribbon);
                }
            });
        }
        /// <summary>
        /// 将ribbon 菜单实现的布局替换为RibbonStartPageBackstageView，实现界面美观
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseRibbonFullScreenStartMenu<TControl>(this IAppHostBuilder app) where TControl : BackstageViewControl
        {
            // Both callbacks are passed as null, so no backstage open or close handlers are
            // attached.
            return app.UseRibbonFullScreenStartMenu<TControl>(null, null);
        }
        /// <summary>
        /// 将ribbon 菜单实现的布局替换为RibbonStartPageBackstageView，实现界面美观
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseRibbonFullScreenStartMenu<TControl>(this IAppHostBuilder app, Action menuOpened = null, Action menuClosed = null) where TControl : BackstageViewControl
        {
           // TControl is registered as transient so the provider can create it once the host
           // completes.
           app.ConfigPlugin(p=>p.AddTransient<TControl>());
           // Wiring waits for the Completed status, when the ribbon can be found and TControl
           // resolved; the resolved control becomes the ribbon's application menu.
           app.ConfigHost(HostRunStatus.Completed, (s, e) =>
               {
                   var ribbon = AppHost.Current.FindControl<RibbonControl>();
                   if(menuOpened!=null)
                       ribbon.BackstageOpened += (ss, ee) =>
                       {
                           menuOpened();
                       };
                   if (menuClosed!=null)
                       ribbon.BackstageClosed += (ss, ee) =>
                       {
                           menuClosed?.Invoke();
                       };
                   var c = AppHost.Current.PluginProvider.Get<TControl>();
                   ribbon.ApplicationMenu = c;
                   // A non-null DataContext of the menu control is added as a singleton object to
                   // the live provider's descriptors.
                   if (c.DataContext != null)
                       AppHost.Current.PluginProvider.PluginDescriptors.AddSingleton<object>(c.DataContext);
               });
           return app;
        }

        public static IAppHostBuilder UseDockLayoutManager(this IAppHostBuilder app, Action<DockLayoutManager> option)
        {
            return app.ConfigPlugin(plugins =>
            {
                // Exact type match, so subclasses of DockLayoutManager are skipped.
                foreach (var item in plugins.Where(p => p.ImplementationInstance != null && p.ImplementationInstance.GetType() == typeof(DockLayoutManager)))
                {
                    var manager = item.ImplementationInstance as DockLayoutManager;
                    option.Invoke(manager);
                }
            });
        }
        public static IAppHostBuilder UseRibbonStatusBar(this IAppHostBuilder app, Action<RibbonStatusBarControl> option)
        {
            return app.ConfigPlugin(plugins =>
            {
                // Exact type match, so subclasses of RibbonStatusBarControl are skipped.
                foreach (var item in plugins.Where(p => p.ImplementationInstance != null && p.ImplementationInstance.GetType() == typeof(RibbonStatusBarControl)))
                {
                    var ribbon = item.ImplementationInstance as RibbonStatusBarControl;
                    option.Invoke(ribbon);
                }
            });
        }

        /// <summary>
        /// The application's internal window list, fetched when the timer starts and walked on each
        /// tick.
        /// </summary>
        private static WindowCollection globalWindows = null;
        /// <summary>
        /// The single shared timer; it is null whenever global theming has been stopped or never
        /// started.
        /// </summary>
        private static DispatcherTimer themeTimer = null;
        private static class NativeMethod
        {
            /// <summary>
            /// Used by the single-instance checker to bring the earlier instance to the front.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }
        private static void StartThemeTimer()
        {
            Console.WriteLine(DateTime.Now);
            // Reads the non-public WindowsInternal property of the current Application by
            // reflection.
            globalWindows = Application.Current.GetType().GetProperty("WindowsInternal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current) as WindowCollection;

            if (globalWindows == null)
                throw new InvalidOperationException($"无法找到{typeof(Application)}内的私有属性WindowsInternal，WPF源码已修改，请查看源码寻找WindowCollection属性后修改并更新NuGet包");

            // The timer is created once and reused across calls until StopThemeTimer discards it.
            if (themeTimer == null)
            {
                // A DispatcherTimer ticks on the dispatcher of the thread that creates it, here
                // every 50 ms, so the tick can touch windows directly.
                themeTimer = new DispatcherTimer(DispatcherPriority.Normal)
                {
                    Interval = TimeSpan.FromMilliseconds(50)
                };
                themeTimer.Tick += ThemeTimer_Tick;
            }
            themeTimer.Start();
        }

        private static void StopThemeTimer()
        {
            if (themeTimer != null)
            {
                themeTimer.Stop();
                // Unsubscribing and clearing the field means the next start builds a new timer.
                themeTimer.Tick -= ThemeTimer_Tick;
                themeTimer = null;
            }
        }

        /// <summary>
        /// Copies the main window's theme onto any window that has none; windows that already have
        /// their own theme keep it.
        /// </summary>
        private static void ThemeTimer_Tick(object sender, EventArgs e)
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow == null)
                return;
            var theme = ThemeManager.GetTheme(mainWindow);
            if (theme == null)
                return;

            // The count is taken once. If the collection changes size during the loop, the tick
            // stops early and the next tick starts over, so indexing never runs past a shrunken
            // list.
            for (int count = globalWindows.Count, i = 0; i < count; i++)
            {
                if (count != globalWindows.Count)
                    return;
                var window = globalWindows[i];
                if (ThemeManager.GetTheme(window) == null)
                {
                    ThemeManager.SetTheme(window, theme);
                }
            }
        }

        /// <summary>
        /// Maps thread id to thread for services still running; an entry is removed when its
        /// service returns or when it is aborted at main-window close.
        /// </summary>
        private static Dictionary<int,Thread> hostedServices = null;

        /// <summary>
        /// 添加一个后台服务线程，后台服务线程在应用程序对应前台窗口关闭后强制断开(回收后台线程资源)
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IPluginCollection AddHostedService(this IPluginCollection plugins, Action<HostedServiceOptions> action)
        {
            if(hostedServices==null)
                hostedServices = new Dictionary<int, Thread>();

            var op = new HostedServiceOptions();
            action.Invoke(op);
            var appHost = plugins.LastOrDefault(p=>p.ImplementationInstance!=null&&typeof(IAppHostBuilder).IsAssignableFrom(p.ImplementationType))?.ImplementationInstance;
            // The thread body runs the service and then removes its own entry, so the close
            // handler only aborts threads that are still running.
            Thread thread = new Thread(()=> 
            {
                op.Service.Invoke();
                hostedServices.Remove(Thread.CurrentThread.ManagedThreadId);
                HostOptions.Current.Log($"后台任务结束：{Thread.CurrentThread.ManagedThreadId}");
            });
            // Apartment state comes from the options and is set before Start, as the thread API
            // requires.
            thread.SetApartmentState(op.ApartmentState);
            // ManagedThreadId exists before the thread starts, so the key is known here for the
            // close handler.
            var tid = thread.ManagedThreadId;
            hostedServices[tid] = thread;

            var mainWindow= Application.Current?.MainWindow;
            if (mainWindow!=null)
            {
                // Without a main window at call time, no abort hook is attached and the thread
                // runs until its service returns.
                mainWindow.Closed += (s, e) =>
                {
                    try
                    {
                        if (hostedServices.TryGetValue(tid, out var value))
                        {
                            HostOptions.Current.Log($"强制关闭后台任务：{tid}");
                            hostedServices.Remove(tid);
                            value.Abort();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                };
            }
            // The thread starts at registration time, not when the host starts.
            thread.Start();
            HostOptions.Current.Log($"开启后台任务：{tid}");
            return plugins;
        }

        public static IAppHostBuilder UseRibbonMenuModifier(this IAppHostBuilder app, Action<RibbonMenuModifyOptions> options)
        {
            if(options==null)
                throw new ArgumentNullException(nameof(options));
            return app.ConfigPlugin(plugins =>
            {
                // Runs through ConfigPlugin on the last descriptor whose ImplementationType is
                // exactly RibbonControl; with none, nothing is changed.
                var ribbon = plugins.LastOrDefault(p => p.ImplementationInstance != null &&p.ImplementationType==typeof(RibbonControl))?.ImplementationInstance as RibbonControl;
                if(ribbon!=null)
                {
                    // The template parts searched below exist only after the ribbon is loaded, and
                    // this handler runs on each Loaded event.
                    ribbon.Loaded += (s, e) =>
                      {
                          var rootGrid = ribbon.GetChildren<RibbonPageContentBorder>().LastOrDefault(p=>p.Child is Grid&&(p.Child as Grid).Name=="RootGrid");
                          var panel = ribbon.GetChildren<RibbonPageCategoriesPane>().LastOrDefault() as RibbonPageCategoriesPane;
                          // PanelHeight starts at the grid's current actual height, so a callback
                          // that leaves it alone keeps that height.
                          var op = new RibbonMenuModifyOptions
                          {
                              PanelHeight = rootGrid.ActualHeight
                          };
                          options(op);
                          if (!op.IsMenuButtonVisible)
                          {
                              // Hides the category pane and moves the grid up 32 pixels into the
                              // space the pane took.
                              rootGrid.Margin = new Thickness(0, -32, 0, 0);
                              panel.Visibility = Visibility.Hidden;
                          }
                          // PanelBackground is assigned whether or not the callback set it.
                          rootGrid.Background = op.PanelBackground;
                          // Only a positive height is applied; NaN, zero or a negative value leave
                          // the current height.
                          if (op.PanelHeight!=double.NaN && op.PanelHeight > 0)
                          {
                              rootGrid.Height = op.PanelHeight;
                          }
                      };
                }
                
            });
        }

        /// <summary>
        /// Window types limited to one instance. Every call adds a type, and the Creating hooks
        /// check the whole list.
        /// </summary>
        private static readonly List<Type> singletonWindowTypes = new List<Type>();
        public static IPluginCollection AddSingletonAppChecker(this IPluginCollection plugins)
        {
            return plugins.AddSingletonAppChecker(null);
        }
        public static IPluginCollection AddSingletonAppChecker(this IPluginCollection plugins,string tipsMsg)
        {
            // Takes the first AppHostBuilder registered; without one, nothing is hooked.
            var appHost = plugins.FirstOrDefault(p => p.ImplementationInstance != null && p.ImplementationInstance is IAppHostBuilder)?.ImplementationInstance as IAppHostBuilder;
            appHost?.ConfigHost(HostRunStatus.Start, (s, e) =>
            {
                var currentproc = Process.GetCurrentProcess();
                // Instances are matched by process name, so any process with the same name counts.
                var procs = Process.GetProcesses().Where(p => p.ProcessName == currentproc.ProcessName).ToList();
                // A count above one means this process plus at least one other instance.
                if (procs.Count > 1)
                {
                    if(!string.IsNullOrWhiteSpace(tipsMsg))
                        MessageService.ShowError(tipsMsg);
                    var cid = currentproc.Id;
                    //关闭重复运行的实例
                    currentproc.Kill();
                    //激活先前的实例
                    var proc = procs.FirstOrDefault(p => p.Id != cid);
                    // The handle is zero when the other process has no main window, and then
                    // nothing is activated.
                    var ptr = proc.MainWindowHandle;
                    if (IntPtr.Zero != ptr)
                        NativeMethod.SetForegroundWindow(ptr);
                }
            });
            return plugins;
        }
        public static IPluginCollection AddSingletonWindowChecker<TWindow>(this IPluginCollection plugins) where TWindow : Window
        {
            return plugins.AddSingletonWindowChecker<TWindow>(null);
        }
        public static IPluginCollection AddSingletonWindowChecker<TWindow>(this IPluginCollection plugins,string tipsMsg) where TWindow : Window
        {
            // The type is added to the list even when no host builder is found.
            singletonWindowTypes.Add(typeof(TWindow));
            var appHost = plugins.FirstOrDefault(p => p.ImplementationInstance != null && p.ImplementationInstance is IAppHostBuilder)?.ImplementationInstance as IAppHostBuilder;
            if (appHost != null)
                appHost.UseControlAutoGenerator(op =>
                {
                    op.Creating += (s, e) =>
                    {
                        // The sender's string form is compared with the full name and the short
                        // name of every listed type, so each hook checks all registered singleton
                        // types, not only TWindow.
                        var windowType = s.ToString();
                        if (singletonWindowTypes.FirstOrDefault(t => t.FullName == windowType||t.Name==windowType) != null)
                        {
                            if (!string.IsNullOrWhiteSpace(tipsMsg))
                                MessageService.ShowError(tipsMsg);
                            // Throwing from the Creating event stops the window from being
                            // created.
                            throw new InvalidOperationException($"{typeof(TWindow)}只能启动一个");
                        }
                    };
                });
            return plugins;
        }

        public static IPluginCollection AddFastProvider(this IPluginCollection plugins)
        {
            // Registers HashMapPluginProvider as a singleton.
            plugins.AddSingleton<HashMapPluginProvider>();
            return plugins;
        }

        public static IPluginCollection AddKeyFileProtection(this IPluginCollection plugins, Action<AppProtectionOptions> options)
        {
            var op = new AppProtectionOptions(plugins);
            options.Invoke(op);
            // The factory captures the options built above, so the singleton
            // AppLocalFileProtection is created with the callback's settings when it is first
            // requested.
            plugins.Add(new PluginDescriptor(typeof(IAppProtection), p => 
            {
                return new AppLocalFileProtection(op);
            }, Lifetime.Singleton));
            var appHost = plugins.FirstOrDefault(p => p.ImplementationInstance != null && p.ImplementationInstance is IAppHostBuilder)?.ImplementationInstance as IAppHostBuilder;

            // The check runs at host Start, and the main window closes when protection is neither
            // active nor can be activated.
            appHost.ConfigHost(HostRunStatus.Start, (s, e) =>
             {
                 var protection = AppHost.Current.PluginProvider.Get<IAppProtection>();
                 // Activation() is tried only when IsActivation() returns false, because of
                 // short-circuit evaluation.
                 if (!protection.IsActivation() && !protection.Activation())
                 {
                     Application.Current.MainWindow.Close();
                 }
             });
            return plugins;
        }

        public static AppProtectionOptions AddKeyInputWindow(this AppProtectionOptions options)
        {
            options.KeyInputMode = true;
            return options;
        }
        public static AppProtectionOptions AddProtectionInfo(this AppProtectionOptions options)
        {
            // This overload sets the expiration time to null.
            options.ExpirationTime = null;
            return options;
        }
        public static AppProtectionOptions AddProtectionInfo(this AppProtectionOptions options, DateTime expirationTime)
        {
            options.ExpirationTime = expirationTime;
            return options;
        }

        /// <summary>
        /// 添加用户资源生成器，在没有定制用户资源时，调用该生成器生成XML以用于创建资源
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="uiGenerator"></param>
        /// <returns></returns>
        public static IPluginCollection AddUiGenerator(this IPluginCollection plugins,Func<PluginConfig> uiGenerator)
        {
            return plugins.AddUiGenerator(uiGenerator, false);
        }
        /// <summary>
        /// 添加用户资源生成器，在没有定制用户资源时，调用该生成器生成XML以用于创建资源
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="uiGenerator"></param>
        /// <param name="mergeConfigDiscoverer"></param>
        /// <returns></returns>
        public static IPluginCollection AddUiGenerator(this IPluginCollection plugins, Func<PluginConfig> uiGenerator,bool mergeConfigDiscoverer)
        {
            // Stored in static fields, so the last call wins process-wide; a null generator throws
            // before either field changes.
            IHostExtension.UiCodeGenFunc = uiGenerator?? throw new ArgumentNullException(nameof(uiGenerator));
            IHostExtension.MergeUiConfig = mergeConfigDiscoverer;
            return plugins;
        }

        /// <summary>
        /// 初始化消息框服务
        /// </summary>
        /// <param name="app"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseMessageService(this IAppHostBuilder app,Action<MessageServiceOptions> options)
        {
            // Mutates the shared MessageServiceOptions.Current, like the other option methods in
            // this class.
            options(MessageServiceOptions.Current);
            return app;
        }
    }
}
