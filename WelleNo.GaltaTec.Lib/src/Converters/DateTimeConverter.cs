/*
 * WPF converter between date text and DateTime. Convert tries, in order, the current culture's
 * parsing, a Chinese year-month-day pattern and an eight-digit yyyyMMdd form. It yields
 * DateTime.MinValue when none of these gives a valid date. ConvertBack writes the date back as
 * text.
 */
using System;
using System.Globalization;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.Converters
{
    class DateTimeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value becomes null here, fails TryParse and ends at the default result.
            string text = value as string;
            if (DateTime.TryParse(text, out DateTime date))
            {
                return date;
            }
            if (!string.IsNullOrEmpty(text))
            {
                // The pattern is unanchored, so it also matches a date inside longer text, such as
                // one followed by a time.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"([0-9]{4})年([0-9]{1,2})月([0-9]{1,2})日");
                var match = reg.Match(text);
                // An impossible date such as month 13 throws ArgumentOutOfRangeException; it is
                // caught, so control falls through to the default at the end.
                if (match.Success)
                {
                    try
                    {
                        return new DateTime(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }
                else if (text.Length == 8 && int.TryParse(text, out _))
                {
                    // For example "20230415" gives year 2023, month 04, day 15; an impossible
                    // month or day gives DateTime.MinValue.
                    try
                    {
                        return new DateTime(int.Parse(text.Substring(0, 4), CultureInfo.InvariantCulture), int.Parse(text.Substring(4, 2), CultureInfo.InvariantCulture), int.Parse(text.Substring(6, 2), CultureInfo.InvariantCulture));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }
            }
            return default(DateTime);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a DateTime; any other value fails the cast.
            var date = (DateTime)value;
            // Culture names without "zh" get that culture's short date. Chinese cultures get a
            // zero-padded form, e.g. 5 April 2023 becomes "2023年04月05日", which matches the pattern
            // Convert reads.
            if (!System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))//国际化代码处理
            {
                return date.ToShortDateString();
            }
            return date.ToString("yyyy年MM月dd日", CultureInfo.InvariantCulture);
        }
    }
}
