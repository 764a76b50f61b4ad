/*
 * Adds soil cards and new-style water cards to a fresh database, then checks LastTimeJsonHelper's
 * start date for a card type and check level. Before a time is saved, it is the earliest sampling
 * date in that card table, or today for an empty table. After SaveTimeToJson, it is the saved
 * time. Saves for different card and check pairs share one JSON file without overwriting each
 * other.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class LastTimeJsonTests
    {
        [Fact]
        public void StartDateIsTheEarliestCard_SavedTimesKeepEachOther()
        {
            using (var host = new GaltaTecHost())
            {
                var water = host.Get<IService<CardRegionGeoWaSed>>();
                var soil = host.Get<IService<CardGeochesoilmeas>>();
                var rock = host.Get<IService<CardGeocherockmeas>>();
                var hmc = host.Get<IService<CardGeocheHMCmeas>>();
                var newWater = host.Get<IService<CardRegionGeoWaSedNew>>();
                soil.Add(new CardGeochesoilmeas { Id = "s2", Samdete = new DateTime(2024, 5, 3) });
                // The soil cards are added out of date order, so the minimum (1 April 2024) is
                // neither simply the first row nor the last.
                soil.Add(new CardGeochesoilmeas { Id = "s1", Samdete = new DateTime(2024, 4, 1) });
                newWater.Add(new CardRegionGeoWaSedNew { ID = "n1", Date = new DateTime(2023, 1, 9) });

                var json = Path.Combine(host.Folder, "QualityOutdoorJson");
                Assert.Equal(new DateTime(2024, 4, 1), LastTimeJsonHelper.ReadTimeFromJson(json, CardType.cardGeochesoilmeas, CheckType.Check2, water, soil, rock, hmc, newWater));
                Assert.Equal(new DateTime(2023, 1, 9), LastTimeJsonHelper.GetMinDateTime(CardType.cardRegionGeoWaSed_New, CheckType.三级检查, water, soil, rock, hmc, newWater));
                // An empty card table starts today.
                Assert.Equal(DateTime.Now.Date, LastTimeJsonHelper.GetMinDateTime(CardType.cardGeocherockmeas, CheckType.Check2, water, soil, rock, hmc, newWater).Date);

                // These are two saves to the same file under different card and check keys, and
                // the later save must keep the first.
                LastTimeJsonHelper.SaveTimeToJson(new DateTime(2024, 6, 1), json, CardType.cardGeochesoilmeas, CheckType.Check2);
                LastTimeJsonHelper.SaveTimeToJson(new DateTime(2024, 7, 1), json, CardType.cardGeocheHMCmeas, CheckType.Check3);
                var saved = JsonConvert.DeserializeObject<LastTime>(File.ReadAllText(json));
                Assert.Equal(new DateTime(2024, 6, 1), saved.Soil2);
                Assert.Equal(new DateTime(2024, 7, 1), saved.HMC3);
                // A key that was never saved reads back as DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, saved.Soil3);
                Assert.Equal(new DateTime(2024, 6, 1), LastTimeJsonHelper.ReadTimeFromJson(json, CardType.cardGeochesoilmeas, CheckType.Check2, water, soil, rock, hmc, newWater));
            }
        }
    }
}
