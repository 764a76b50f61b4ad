using System;
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens1
{
    [Collection("DbHelper.DbInfo")]
    public class GpsVerificationQueryTests
    {
        /// <summary>
        /// GPS verification's query (its view model takes ILocalization in the constructor) reads the
        /// checks of whole days: from 00:00:00.000 of the start day to 23:59:59.999 of the end day, both
        /// inclusive, as its StartTime and EndTime setters set them.
        /// </summary>
        [Fact]
        public void QueryCoversTheWholeDays_NotTheDaysAround()
        {
            using (var host = new GaltaTecHost())
            {
                var checks = host.Get<IService<CheckGPS>>();
                var day = new DateTime(2024, 3, 1);
                checks.Add(new[]
                {
                    new CheckGPS { Id = "1", GpsDevice = "before", Viewdate = day.AddSeconds(-1) },
                    new CheckGPS { Id = "2", GpsDevice = "morning", Viewdate = day },
                    new CheckGPS { Id = "3", GpsDevice = "night", Viewdate = day.AddHours(23).AddMinutes(59).AddSeconds(59.5) },
                    new CheckGPS { Id = "4", GpsDevice = "after", Viewdate = day.AddDays(1) },
                });

                var startTime = DateTime.Parse("2024/03/01 00:00:00.000");
                var endTime = DateTime.Parse("2024/03/01 23:59:59.999");
                var result = checks.Get(p => p.Viewdate >= startTime && p.Viewdate <= endTime);

                Assert.Equal(new[] { "morning", "night" }, result.Select(p => p.GpsDevice).OrderBy(p => p));
            }
        }
    }
}
