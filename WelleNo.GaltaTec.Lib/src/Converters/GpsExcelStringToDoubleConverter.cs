/*
 * Converts GPS coordinate text from Excel into decimal degrees. A plain number is parsed directly.
 * Degree-minute-second text is split at '°', '′' and '″' and summed as degrees plus minutes/60
 * plus seconds/3600. Empty or unparseable text gives 0.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelleNo.GaltaTec.Lib.Converters
{
    class GpsExcelStringToDoubleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value as string;
            if(string.IsNullOrEmpty(text))
                return 0.00;
            try
            {
                var cons = 60.00;
                var DdIndex = text.IndexOf('°');
                if (DdIndex == -1)
                {
                    return System.Convert.ToDouble(text, CultureInfo.InvariantCulture);
                }
                // If '′' is absent this is -1, so the minutes substring length turns negative and
                // the ArgumentOutOfRangeException handler returns 0.
                int MmIndex = text.IndexOf('′');

                double DD = double.Parse(text.Substring(0, DdIndex), CultureInfo.InvariantCulture);
                double MM = double.Parse(text.Substring(DdIndex + 1, MmIndex - DdIndex - 1), CultureInfo.InvariantCulture);
                double SS = System.Convert.ToDouble(text.Substring(MmIndex + 1).Replace("″", ""), CultureInfo.InvariantCulture);

                // The sign is read from the text, not from DD, so "-0°30′0″" still gives -0.5 even
                // though DD parses as zero; e.g. "-116°23′30″" gives -(116 + 23/60 + 30/3600) ≈
                // -116.3917.
                if (text[0] == '-')
                {
                    return System.Convert.ToDouble(0 - (Math.Abs(DD) + MM / cons + SS / cons / cons));
                }
                return System.Convert.ToDouble(Math.Abs(DD) + MM / cons + SS / cons / cons);
            }
            catch (FormatException)
            { }
            catch (ArgumentOutOfRangeException)
            { }
            return 0.00;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return value.ToString();
        }
    }
}
