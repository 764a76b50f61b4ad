/*
 * Tests CoorCalculate's degree-to-DMS text and its table conversion. The conversion rewrites
 * reference coordinates as decimals and fills difference and statistics columns for ten readings
 * in a 75-column row.
 */
using System.Data;
using System.Linq;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class CoorCalculateTests
    {
        [Fact]
        public void DegreesMinutesSecondsBothWays_AndTheErrorStatisticsOfTenReadings()
        {
            Assert.Equal("24°30′00″", CoorCalculate.TransDegreeToDMs(24.5));
            // The seconds round up to 60 and carry, so 30.9999999 becomes 31°00′00″.
            Assert.Equal("31°00′00″", CoorCalculate.TransDegreeToDMs(30.9999999));

            var table = new DataTable();
            // All 75 columns are typed object, so the conversion can store doubles where the test
            // placed strings.
            for (int c = 0; c < 75; c++)
                table.Columns.Add("c" + c, typeof(object));
            var row = table.NewRow();
            // Reference point as D°M′S″ text, with a degree part of 0 in the latitude.
            row[1] = "46°15′0″";
            row[2] = "0°30′0″";
            // Reading k sits at columns 4+6k and 5+6k, with latitude 46.25 + 0.0001k and longitude
            // 0.5 − 0.0001k. "R" keeps the full double text.
            for (int k = 0; k < 10; k++)
            {
                row[4 + 6 * k] = (46.25 + 0.0001 * k).ToString("R");
                row[5 + 6 * k] = (0.5 - 0.0001 * k).ToString("R");
            }
            table.Rows.Add(row);

            // Geographic readings (no UTM or Gauss projection named) are not projected.
            CoorCalculate.CovertTabToStorage(ref table, "WGS84", 45, false);

            // The DMS text has been replaced by decimals: 46°15′ becomes 46.25 and 0°30′ becomes
            // 0.5.
            Assert.Equal(46.25, (double)row[1], 9);
            Assert.Equal(0.5, (double)row[2], 9);
            // The column two after reading 9's latitude holds its offset from the reference, 9 ×
            // 0.0001. The next column holds −0.0009 for longitude.
            Assert.Equal(0.0009, (double)row[4 + 6 * 9 + 2], 9);
            Assert.Equal(-0.0009, (double)row[5 + 6 * 9 + 2], 9);
            // Means of the ten readings: 46.25 + 4.5 × 0.0001 = 46.25045, and 0.5 − 0.00045 =
            // 0.49955.
            Assert.Equal(46.25045, (double)row[64], 9);
            Assert.Equal(0.49955, (double)row[65], 9);
            // The offsets 0..9 steps have mean 4.5 and squared deviations summing to 82.5.
            // Dividing by n = 10 gives 8.25, so this is the divide-by-n deviation.
            Assert.Equal(0.0001 * System.Math.Sqrt(8.25), (double)row[67], 9);
            // 0.0009 is the largest offset, reading 9, in both columns.
            Assert.Equal(0.0009, (double)row[70], 9);
            Assert.Equal(0.0009, (double)row[71], 9);
            // 0.00045, that is 4.5 steps of 0.0001, in both columns.
            Assert.Equal(0.00045, (double)row[73], 9);
            Assert.Equal(0.00045, (double)row[74], 9);
        }
    }
}
