/*
 * Shows a splash window on its own STA thread while the host starts, and closes it a set delay
 * after the host has loaded. UseStartupPage validates the display settings and stores them in a
 * shared static, which the splash thread reads when the Initialized hook runs.
 * StartupPageGenericWarpper holds one static window slot per window type. The thread that creates
 * the window and the Loaded handler that closes it meet through this slot, as does the auto-update
 * dialog.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using WelleNo.Business.Model;
using WelleNo.Business.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using WelleNo.Plugin.Models;
using WelleNo.Business.Service;
namespace WelleNo.Business
{
    public static partial class BusinessExtension
    {
        /// <summary>
        /// These defaults apply when UseStartupPage is never called.
        /// </summary>
        private static StartupPageOption startupPageOption = new StartupPageOption();

        /// <summary>
        /// 使用启动加载配置
        /// </summary>
        /// <param name="appHostBuilder"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseStartupPage(this IAppHostBuilder appHostBuilder, Action<StartupPageOption> option)
        {
            var _option = new StartupPageOption();
            option(_option);
            // A negative delay is rejected here because it would later be passed to Task.Delay
            // when the splash closes.
            if (_option.CloseDelay.TotalMilliseconds < 0)
                throw new ArgumentException("关闭延迟时间无法设置为负数");

            startupPageOption = _option;
            return appHostBuilder;
        }

        /// <summary>
        /// One static Window slot exists per closed generic type, so the splash window and
        /// DownloadProgressPage never overwrite each other.
        /// </summary>
        private class StartupPageGenericWarpper<TWindow> where TWindow : Window
        {
            public static TWindow Window { get; set; }
        }


        /// <summary>
        /// 添加启动加载页面
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddStartupPage(this IPluginCollection plugins)
        {
            return plugins.AddStartupPage<PreferredLaunchPage>();//使用通用加载页
        }

        /// <summary>
        /// 添加启动加载页面
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddStartupPage<TWindow>(this IPluginCollection plugins) where TWindow : Window, new()
        {
            var descriptor = plugins.FirstOrDefault(p => p.ImplementationInstance != null && typeof(AppHostBuilder).IsAssignableFrom(p.ImplementationType));
            if (descriptor != null)
            {
                var instance = descriptor.ImplementationInstance as AppHostBuilder;
                instance.ConfigHost(HostRunStatus.Initialized, (s, e) =>
                {
                    Thread thread = new Thread(() =>
                    {
                        // The new thread gets its own dispatcher and synchronization context, so
                        // the window runs its messages on this thread rather than the
                        // application's.
                        System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                        // Resolving through the plugin provider works because TWindow is
                        // registered as transient at the end of this method.
                        TWindow window = ((AppHost)s).PluginProvider.Get<TWindow>();
                        StartupPageGenericWarpper<TWindow>.Window = window;
                        window.WindowStartupLocation = startupPageOption.IsCenterOnScreen ? WindowStartupLocation.CenterScreen : WindowStartupLocation.Manual;
                        window.ShowInTaskbar = startupPageOption.ShowIconInTaskbar;
                        if (!startupPageOption.ShowWindowBorder)
                            WindowChrome.SetWindowChrome(window, new WindowChrome() { CornerRadius = new CornerRadius(0), CaptionHeight = 1, GlassFrameThickness = new Thickness(0), UseAeroCaptionButtons = false, NonClientFrameEdges = NonClientFrameEdges.None });
                        if (startupPageOption.IsTransparentBackground)
                        {
                            window.WindowStyle = WindowStyle.None;
                            window.AllowsTransparency = true;
                        }
                        window.Topmost = startupPageOption.IsWindowOnTopEnabled;
                        // Closing the window queues shutdown of this thread's dispatcher, which
                        // lets Dispatcher.Run below return and the thread end.
                        window.Closed += (ss, ee) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);

                        window.ShowDialog();

                        Dispatcher.Run();//非UI线程窗口，需要启用dispatcher定会第二个线程消息泵，否则之后的UI线程的Shell无法显示
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    ((AppHost)s).Loaded += async (ss, ee) =>
                    {
                        // Waits CloseDelay after the host has loaded, then closes the splash on
                        // its own thread and clears the slot. Finally it brings the main window
                        // forward on the application dispatcher.
                        await Task.Delay(startupPageOption.CloseDelay);
                        StartupPageGenericWarpper<TWindow>.Window?.Dispatcher.Invoke(() =>
                        {
                            StartupPageGenericWarpper<TWindow>.Window?.Close();
                            StartupPageGenericWarpper<TWindow>.Window = null;
                        });
                        System.Windows.Application.Current.Dispatcher.Invoke(() => System.Windows.Application.Current.MainWindow?.Activate());
                    };
                    thread.Start();

                });
            }

            // Registration happens even when no AppHostBuilder is found, so TWindow can still be
            // resolved elsewhere.
            plugins.AddTransient<TWindow>();



            return plugins;
        }
    }


}
