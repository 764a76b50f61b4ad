/*
 * Adds close handling for the map document. AddRibbonCloseUiGenerator puts a close button in the
 * ribbon page header. It asks whether to save, and on Yes saves and launches a new instance of the
 * executable with the "runas" verb before exiting. AddMxdAutoSave asks the same question when the
 * main window is closing. Both read the prompt text from the ILocalization plugin under
 * "SaveMxdQueryString".
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Utility;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class MxdExtensions
    {
        public static IPluginCollection AddRibbonCloseUiGenerator(this IPluginCollection plugins)
        {
            // The button is created in the Running-state callback because the ribbon is only
            // available then.
            var builderPlugin = plugins.FirstOrDefault(p => p.ImplementationInstance is IAppHostBuilder);
            ((IAppHostBuilder)builderPlugin.ImplementationInstance!)
                .ConfigHost(HostRunStatus.Running, (s, p) =>
                {
                    var pageHeaderItem = AppHost.Current.FindControl<RibbonControl>()!.PageHeaderItems;
                    var h = new BarButtonItem();
                    h.SetSvgSource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"images\关闭.svg"));
                    h.ItemClick += (sender, args) =>
                    {
                        var result = MessageService.ShowQueryMessage(
                            AppHost.Current.PluginProvider.Get<ILocalization>().GetString("SaveMxdQueryString")!);
                        // Cancel leaves the application running; Yes and No both reach
                        // Environment.Exit below.
                        if (result == MessageBoxResult.Cancel) return;
                        if (result == MessageBoxResult.Yes)
                        {
                            BaseMapHelper.SaveMxd();

                            var startInfo = new ProcessStartInfo();
                            // The new instance runs the current executable, requested with the
                            // "runas" verb.
                            startInfo.FileName = Process.GetCurrentProcess().MainModule!.FileName;
                            startInfo.Verb = "runas";
                            // A failed launch is ignored, so the application still exits after
                            // saving. The 100 ms pause comes before the exit.
                            try
                            {
                                Process.Start(startInfo);
                                Thread.Sleep(100);
                            }
                            catch
                            {
                                // ignored
                            }
                        }

#pragma warning disable CA1416
                        // No skips saving and relaunching and just exits.
                        Environment.Exit(0);
#pragma warning restore CA1416
                    };
                    pageHeaderItem.Add(h);
                });

            return plugins;
        }

        public static IPluginCollection AddMxdAutoSave(this IPluginCollection plugins)
        {
            // Application.Current.MainWindow must already be set when this is called, because the
            // handler is attached to that instance.
            System.Windows.Application.Current!.MainWindow!.Closing += (s, e) =>
            {
                // A failure while asking or saving is shown and the window stays open, so the map
                // changes are not lost unseen; answering No then closes it without saving.
                try
                {
                    var result = MessageService.ShowQueryMessage(
                        AppHost.Current.PluginProvider.Get<ILocalization>().GetString("SaveMxdQueryString")!);
                    if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        BaseMapHelper.SaveMxd();
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowError(ex.Message);
                    e.Cancel = true;
                }
            };
            return plugins;
        }
    }
}
