/*
 * Adds an About button to the ribbon page header once the application host reaches the Inited
 * state. The method finds the first plugin whose instance is an IAppHostBuilder and registers a
 * ConfigHost callback with it. The callback looks up the RibbonControl, creates a button with an
 * SVG icon from the images folder under the base directory, and adds it to the header. Clicking
 * the button reads a version text and a system-info text from ISetting and shows them in one
 * message box. The same collection is returned so calls can be chained.
 */
using WelleNo.Plugin;
using System;
using System.Linq;
using System.IO;
using WelleNo.Plugin.Models;
using WelleNo.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using System.Globalization;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    static class AboutExtensions
    {
        /// <summary>
        /// 为应用程序添加关于按钮扩展
        /// </summary>
        /// <param name="plugins">插件</param>
        /// <returns>插件列表</returns>
        public static IPluginCollection AddRibbonAboutUiGenerator(this IPluginCollection plugins)
        {
            ((IAppHostBuilder)plugins.FirstOrDefault(p => p.ImplementationInstance is IAppHostBuilder).ImplementationInstance).ConfigHost((HostRunStatus.Inited), (s, p) =>
            {
                CommonBarItemCollection items = AppHost.Current.FindControl<RibbonControl>().PageHeaderItems;

                BarButtonItem button = new BarButtonItem();
                SvgImageSource.SetSvgSource(button, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"images\关于.svg"));

                button.ItemClick += (sender, args) =>
                {
                    // The culture name picks the key suffix: "zh-CN" contains "zh" and gives "Zh",
                    // while "en-US" gives "En". The suffix selects keys such as
                    // "App:About:Version:Zh".
                    String language = CultureInfo.CurrentCulture.Name.Contains("zh") ? "Zh" : "En";

                    string about = language == "Zh" ? "关于" : "About";
                    ISetting setting = AppHost.Current.PluginProvider.Get<ISetting>();
                    var version = setting.Get($"App:About:Version:{language}");
                    var info = setting.Get($"App:About:SystemInfo:{language}");
                    // The version and system info are shown together as one message, on separate
                    // lines.
                    version += Environment.NewLine + info;
                    MessageService.ShowMessage(version, about);
                };

                items.Add(button);
            });

            return plugins;
        }

    }
}
