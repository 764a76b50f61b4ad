using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using WelleNo.Plugin;
using WelleNo.Plugin.Protection;

namespace WelleNo.Shell
{
    /// <summary>
    /// Starts the program: the language dictionaries and the main window come first, because the
    /// plugins that Startup registers look them up on Application.Current; then the host is built
    /// (which loads the assemblies listed under PluginAssemblys in Configs and calls their Startup
    /// class) and run (which builds the ribbon, dock panels and status bar from the layout).
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The language dictionaries in Configs, one per culture code that ILocalization switches to.
        /// </summary>
        private static readonly string[] Languages = { "en", "zh-CN" };

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");

            // Loose dictionaries keep a file path as Source, whose last segment is the culture name
            // that Localization reads back.
            foreach (var code in Languages)
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri(Path.Combine(configPath, code + ".xaml"), UriKind.Absolute)
                });
            }

            var window = new MainWindow();
            this.MainWindow = window;

            var builder = AppHost.CreateDefaultBuilder();
            // The layout that lists WelleNo.GaltaTec.Lib.dll must be found by Build itself, so the
            // scan root is set before Build rather than left to Startup.
            builder.ConfigPath = configPath;
            builder.ConfigPlugin(p =>
            {
                p.AddSingleton(window.Ribbon);
                p.AddSingleton(window.DockManager);
                p.AddSingleton(window.StatusBar);
            });
            IHost host = builder.Build();

            // Build only logs a plugin assembly whose Startup fails (the ArcGIS licence refused, for
            // one), and Startup registers the key-file licence check late; a start that stopped
            // before it must not run without that check.
            if (!host.PluginProvider.PluginDescriptors.Any(p => p.InterfaceType == typeof(IAppProtection)))
            {
                MessageBox.Show("程序未能完成启动配置（许可被拒绝或插件加载失败），即将退出。" + Environment.NewLine
                    + "The program could not be configured (a licence was refused or a plugin failed to load) and will close.", "WelleNo");
                this.Shutdown();
                return;
            }

            // Captions in the layout name dictionary keys, which are looked up by the current
            // culture, so the configured language is set before the layout is built.
            var language = host.PluginProvider.Get<ISetting>()?.Get("App:Language");
            if (!string.IsNullOrEmpty(language))
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }

            window.Show();
            host.Run();
        }
    }
}
