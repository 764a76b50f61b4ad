/*
 * Adds a help button to the ribbon page header once the host reaches the Running state. Clicking
 * it opens a help document chosen by the current UI culture: culture names containing "zh" get
 * filePath and all others get filePathEn. Both paths are resolved against the application base
 * directory.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.Utility.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class HelpDocumentExtensions
    {
        public static IPluginCollection AddRibbonHelpUiGenerator(this IPluginCollection plugins,string filePath,string filePathEn)
        {
            // The first plugin whose instance implements IAppHostBuilder is used to register the
            // Running-state callback.
            var builderPlugin = plugins.FirstOrDefault(p => p.ImplementationInstance is IAppHostBuilder);
            ((IAppHostBuilder)builderPlugin.ImplementationInstance!)
                .ConfigHost(HostRunStatus.Running, (s, p) =>
                {
                    // The ribbon is looked up inside the callback because it exists only once the
                    // host is running.
                    var pageHeaderItem = AppHost.Current.FindControl<RibbonControl>()!.PageHeaderItems;
                    var h = new BarButtonItem();
                    h.SetSvgSource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"images\帮助.svg"));
                    h.ItemClick += (sender, args) =>
                    {
                        // For example, "zh-CN" or "zh-TW" selects filePath, while "en-US" selects
                        // filePathEn.
                        var path = System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")
                            ? filePath
                            : filePathEn;
                        // Process.Start hands the document path to the shell, which opens it in
                        // the associated program.
                        var w =Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
                        // Close and Dispose only release this Process object; the opened viewer
                        // keeps running. The 300 ms pause blocks the UI thread.
                        Thread.Sleep(300);
                        w?.Close();
                        w?.Dispose();
                    };
                    pageHeaderItem.Add(h);
                });
            return plugins;
        }
    }
}
