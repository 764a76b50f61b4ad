/*
 * Calls three converters' Convert directly, with no binding involved. It checks date text formats,
 * degree-minute-second text, and a two-code comparison on GeoInfoModel.
 */
using System;
using System.Globalization;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Models;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    /// <summary>The converters implement WPF's IValueConverter, which tests/WpfTypes supplies under Mono.</summary>
    public class ConverterTests
    {
        [Fact]
        public void DatesAndCoordinatesFromTheirTextForms()
        {
            var date = new DateTimeConverter();
            // Year-month-day text with 年/月/日 separators.
            Assert.Equal(new DateTime(2023, 4, 15), date.Convert("2023年4月15日", typeof(DateTime), null, CultureInfo.InvariantCulture));
            Assert.Equal(new DateTime(2023, 4, 15), date.Convert("20230415", typeof(DateTime), null, CultureInfo.InvariantCulture));
            // Unparseable text returns default(DateTime) rather than throwing.
            Assert.Equal(default(DateTime), date.Convert("soon", typeof(DateTime), null, CultureInfo.InvariantCulture));
            // Month 13 also returns the default.
            Assert.Equal(default(DateTime), date.Convert("20231345", typeof(DateTime), null, CultureInfo.InvariantCulture));

            var degrees = new GpsExcelStringToDoubleConverter();
            // The sign covers the whole value: -(120 + 30/60 + 36/3600) = -(120 + 0.5 + 0.01) =
            // -120.51.
            Assert.Equal(-120.51, (double)degrees.Convert("-120°30′36″", typeof(double), null, CultureInfo.InvariantCulture), 9);
            Assert.Equal(46.25, (double)degrees.Convert("46.25", typeof(double), null, CultureInfo.InvariantCulture), 9);
            // Empty text gives a boxed 0.0.
            Assert.Equal(0.0, degrees.Convert("", typeof(double), null, CultureInfo.InvariantCulture));

            var color = new ExcelFontColorConverter();
            // Differing Pre_ and Post_Site_Geology codes give "FF0000". Equal codes give "000000".
            Assert.Equal("FF0000", color.Convert(new GeoInfoModel { Pre_Site_Geology = "Q4", Post_Site_Geology = "J2" }, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("000000", color.Convert(new GeoInfoModel { Pre_Site_Geology = "Q4", Post_Site_Geology = "Q4" }, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
