/*
 * Translates two map tool windows into English as they open, using the window monitor from
 * AddWindowOpenMonitor. Nothing happens when the current language name contains "zh".
 * PropertyTablePage only gets a new title. SelectedByAttributePage also gets its text blocks and
 * buttons relabelled, by exact matches on their Chinese captions.
 */
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class TranslationExtension
    {
        /// <summary>
        /// Fetched once on the first opened window and reused afterwards.
        /// </summary>
        static ILocalization localization;
        public static IPluginCollection AddPropertyWindowTranslator(this IPluginCollection plugins)
        {
            // Window opening is found by the shared timer, so this callback runs only once
            // AddSqliteHealthChecker has started that timer.
            return plugins.AddWindowOpenMonitor(p =>
            {
                if(localization == null)
                {
                    localization = AppHost.Current.PluginProvider.Get<ILocalization>();

                }
                // For example, "zh-CN" keeps the Chinese UI, while "en-US" continues to the
                // translation.
                if (localization.CurrentLanguageName.Contains("zh"))
                    return;
                // The exact type is compared, so subclasses of these pages are not translated.
                if(p.GetType() == typeof(PropertyTablePage))
                {
                    
                    p.Title = "Property sheet";
                }
                else if(p.GetType() == typeof(SelectedByAttributePage))
                {
                    // Captions are matched as whole strings, including their trailing full-width
                    // colons, so a changed caption is left untranslated.
                    Action<Window> tranact = win =>
                    {
                        // The width is increased by 92 each time the action runs.
                        win.Width += 92;
                        var txts = win.GetChildren<TextBlock>();
                        foreach (var txt in txts)
                        {
                            if(txt.Text == "图层：")
                            {
                                txt.Text = "Layer";
                            }
                            else if(txt.Text == "属性字段：")
                            {
                                txt.Text = "Method";
                            }
                            else if(txt.Text == "属性值：")
                            {
                                txt.Text = "Values";
                            }
                            else if(txt.Text == "获取唯一值")
                            {
                                txt.Text = "Get Unique Values";
                            }
                            else if(txt.Text == "查询语句：")
                            {
                                txt.Text = "Query Expression";
                            }
                        }
                        var buttons = win.GetChildren<Button>();
                        foreach (var btn in buttons)
                        {
                            // Button content is compared only when it is a string; other content
                            // is skipped.
                            if(btn.Content as string == "确定")
                            {
                                btn.Content = "OK";
                            }
                            else if(btn.Content as string == "应用")
                            {
                                btn.Content = "Apply";
                            }
                            else if(btn.Content as string == "取消")
                            {
                                btn.Content = "Close";
                            }
                        }
                    };
                   
                    p.Title = "Select By Attributes";
                    // Before Loaded the window's child controls may not be found yet, so
                    // translation waits for the Loaded event.
                    if (!p.IsLoaded)
                    {
                        p.Loaded += (s, e) =>
                        {

                            // The sender of Loaded is the window itself, cast back to Window.
                            tranact(s as Window);
                        };
                    }
                    else
                    {
                        tranact(p);
                    }
                }
            });
        }
    }
}
