/*
 * Holds the application's language resource dictionaries and switches between them. Switching
 * swaps the merged dictionary in Application.Current.Resources and sets the thread and default
 * cultures from the dictionary's file name. It then re-applies localized values to the control
 * properties listed in LocalizationControls through ControlPropertyBinding, and finally raises
 * LanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System.Globalization;
using System.Threading;

namespace WelleNo.Plugin
{
    internal sealed class Localization : ILocalization
    {
        /// <summary>
        /// Static and shared by all instances: each control maps to properties whose Value is a
        /// resource key, not the display text.
        /// </summary>
        internal static Dictionary<object, List<ControlProperty>> LocalizationControls { get; } = new Dictionary<object, List<ControlProperty>>();

        public IEnumerable<ResourceDictionary> Languages { get; }

        public ResourceDictionary CurrentLanguage { get; set; }

        public event EventHandler LanguageChanged;

        public string CurrentLanguageName { get; private set; }

        public Localization(IEnumerable<ResourceDictionary> resources)
        {
            // The sequence is copied once, and the last dictionary becomes current; it must exist,
            // because GetResName reads its Source.
            Languages = resources.ToArray();
            CurrentLanguage = Languages.LastOrDefault();
            CurrentLanguageName = GetResName(CurrentLanguage);
        }

        public bool ChangeLocalization(ResourceDictionary langRes)
        {
            if (Languages == null)
            {
                return false;
            }

            // Membership is checked against the dictionary objects in Languages, not by name, so a
            // separately created dictionary with the same Source returns false.
            if (Languages.Contains(langRes))
            {
                // All known language dictionaries are removed before the new one is added, so the
                // chosen dictionary is the only one of them left merged.
                Languages.ToList().ForEach(p => Application.Current.Resources.MergedDictionaries.Remove(p));
                Application.Current.Resources.MergedDictionaries.Add(langRes);
                this.CurrentLanguage = langRes;
                CurrentLanguageName = GetResName(CurrentLanguage);
                // The name must be a valid culture name: "zh-CN" gives CultureInfo("zh-CN"). An
                // unknown name throws after the dictionaries and CurrentLanguage have already
                // changed.
                var fmt = new CultureInfo(CurrentLanguageName);
                Thread.CurrentThread.CurrentCulture = fmt;
                Thread.CurrentThread.CurrentUICulture = fmt;
                // The Default* properties also cover threads started later, not just the current
                // one.
                CultureInfo.DefaultThreadCurrentCulture = fmt;
                CultureInfo.DefaultThreadCurrentUICulture = fmt;
                var handler = AppHost.Current.PluginProvider.Get<ControlPropertyBinding>();
                LocalizationControls.ForEach(p =>
                {
                    p.Value.ForEach(v =>
                    {
                        // Keys missing from the new dictionary are skipped, so those properties
                        // keep their previous text.
                        if (langRes.Contains(v.Value))
                        {
                            var value = langRes[v.Value].ToString();
                            handler.SetProperty(p.Key, new ControlProperty { Property = v.Property, Value = value });
                        }
                    });
                });
                LanguageChanged?.Invoke(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the file name after the last backslash or forward slash and removes ".xaml", e.g.
        /// "Lang\\zh-CN.xaml" gives "zh-CN", and "Lang/zh-CN.xaml"
        /// gives "zh-CN".
        /// </summary>
        private string GetResName(ResourceDictionary langRes)
        {
            string name = null;
            var fileIndex = langRes.Source.OriginalString.LastIndexOfAny(new[] { '\\', '/' });
            if (fileIndex > -1)
            {
                name = langRes.Source.OriginalString.Substring(fileIndex + 1).Replace(".xaml", "");
            }
            else
            {
                // Without a separator the whole string is used, e.g. "en-US.xaml" gives "en-US".
                name = langRes.Source.OriginalString.Replace(".xaml", "");
            }

            return name;
        }

        public string GetString(string key)
        {
            if (CurrentLanguage == null)
            {
                return null;
            }

            // A missing key and a missing current language both give null.
            if (CurrentLanguage.Contains(key))
            {
                return CurrentLanguage[key].ToString();
            }

            return null;
        }
    }
}
