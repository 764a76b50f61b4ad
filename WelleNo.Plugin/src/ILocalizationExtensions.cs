/*
 * Convenience overloads that pick a language dictionary from ILocalization.Languages by culture
 * name and switch to it. They return false when no dictionary matches.
 */
using System;
using System.Linq;
using System.Windows;

namespace WelleNo.Plugin
{
    public static class ILocalizationExtensions
    {
        public static bool ChangeLocalization(this ILocalization localization)
        {
            // Matching is by file suffix: a culture name of "zh-CN" selects the dictionary whose
            // Source ends with "zh-CN.xaml".
            string langCode = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var res = localization.Languages.FirstOrDefault(p => p.Source.OriginalString.EndsWith(langCode + ".xaml"));
            if (res == null)
            {
                return false;
            }

            return localization.ChangeLocalization(res);
        }

        public static bool ChangeLocalization(this ILocalization localization, string langCode)
        {
            var res = localization.Languages.FirstOrDefault(p => p.Source.OriginalString.EndsWith(langCode + ".xaml"));
            if (res == null)
            {
                return false;
            }

            return localization.ChangeLocalization(res);
        }
    }
}
