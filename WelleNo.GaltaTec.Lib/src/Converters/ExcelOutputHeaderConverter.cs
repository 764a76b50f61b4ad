/*
 * Turns a column key into header text for Excel output using the injected localization. Under the
 * invariant culture it returns the key's entry from the first loaded language dictionary, or an
 * empty string. Under any other culture it returns the localized string for the key, falling back
 * to the key itself. Converting back is not supported.
 */
using Newtonsoft.Json;
using WelleNo.Plugin;
using System;
using System.Linq;
using System.Text;

namespace WelleNo.GaltaTec.Lib.Converters
{
    class ExcelOutputHeaderConverter : System.Windows.Data.IValueConverter
    {
        private readonly ILocalization localization;
        public ExcelOutputHeaderConverter(ILocalization localization)
        {
            this.localization = localization;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var name = value as string;
            // A non-string value, including null, gives an empty header.
            if (name == null)
                return "";
            if (culture == System.Globalization.CultureInfo.InvariantCulture)
            {
                var resDic_zh = localization.Languages.First();
                var resDic_en = localization.Languages.Last();
                var cn_value = resDic_zh.Contains(name) ? resDic_zh[name].ToString() : "";
                var eg_value = resDic_en.Contains(name) ? resDic_en[name].ToString() : "";
                return cn_value ?? "";
            }
            else
            {
                return localization.GetString(name) ?? name;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
