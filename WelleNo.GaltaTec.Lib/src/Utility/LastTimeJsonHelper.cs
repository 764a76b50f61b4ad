/*
 * Keeps one timestamp per card type and check type in a JSON file so later runs can resume from
 * it. ReadTimeFromJson and SaveTimeToJson both load the whole LastTime object, then read or
 * replace the single field chosen by the check type (Check2 or Check3) and the card type. Saving
 * writes the whole object back, so the other fields survive. When no time is stored, reading falls
 * back to GetMinDateTime, which scans the matching record service for its earliest sample date.
 */
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using System;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class LastTimeJsonHelper
    {
        /// <summary>
        /// A missing file behaves like one holding only unset fields. The field lookup mirrors
        /// SaveTimeToJson's assignments; a check or card type outside those cases leaves time at
        /// MinValue and so goes to the fallback.
        /// </summary>
        public static DateTime ReadTimeFromJson(string jsonPath, CardType NowCardType, CheckType NowCheckType, IService<CardRegionGeoWaSed> cardRegionGeoWaSed, IService<CardGeochesoilmeas> cardGeochesoilmeas, IService<CardGeocherockmeas> cardGeocherockmeas, IService<CardGeocheHMCmeas> cardGeocheHMCmeas, IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New)
        {
            // The saved time for this check and card type is returned when present; otherwise the
            // earliest record date from GetMinDateTime.
            LastTime lastTime = new LastTime();
            if (File.Exists(jsonPath))
            {
                // Properties absent from the JSON keep their MinValue initializers, so a file
                // lacking some fields reads those as unset.
                lastTime = JsonConvert.DeserializeObject<LastTime>(File.ReadAllText(jsonPath));
            }
            DateTime time = DateTime.MinValue;
            switch (NowCheckType)
            {
                case CheckType.Check2:
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed: time = lastTime.Water2; break;
                        case CardType.cardGeochesoilmeas: time = lastTime.Soil2; break;
                        case CardType.cardGeocherockmeas: time = lastTime.Rock2; break;
                        case CardType.cardGeocheHMCmeas: time = lastTime.HMC2; break;
                        case CardType.cardRegionGeoWaSed_New: time = lastTime.NewWater2; break;
                        default: break;
                    }
                    break;
                case CheckType.Check3:
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed: time = lastTime.Water3; break;
                        case CardType.cardGeochesoilmeas: time = lastTime.Soil3; break;
                        case CardType.cardGeocherockmeas: time = lastTime.Rock3; break;
                        case CardType.cardGeocheHMCmeas: time = lastTime.HMC3; break;
                        case CardType.cardRegionGeoWaSed_New: time = lastTime.NewWater3; break;
                        default: break;
                    }
                    break;
                default:
                    break;
            }
            // MinValue marks an unset field, so a time saved as MinValue is also treated as unset.
            if (time != DateTime.MinValue)
            {
                return time;
            }
            return GetMinDateTime(NowCardType, NowCheckType, cardRegionGeoWaSed, cardGeochesoilmeas, cardGeocherockmeas, cardGeocheHMCmeas, cardRegionGeoWaSed_New);
        }
        /// <summary>
        /// Read-modify-write: loads the existing file so only the selected field changes. A check
        /// or card type that is not covered leaves every field unchanged but still rewrites the
        /// file.
        /// </summary>
        public static void SaveTimeToJson(DateTime time, string jsonPath, CardType NowCardType, CheckType NowCheckType)
        {
            LastTime lastTime = new LastTime();

            if (File.Exists(jsonPath))
            {
                lastTime = JsonConvert.DeserializeObject<LastTime>(File.ReadAllText(jsonPath));
            }

            switch (NowCheckType)
            {
                case CheckType.Check2:
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            lastTime.Water2 = time;
                            break;
                        case CardType.cardGeochesoilmeas:
                            lastTime.Soil2 = time;
                            break;
                        case CardType.cardGeocherockmeas:
                            lastTime.Rock2 = time;
                            break;
                        case CardType.cardGeocheHMCmeas:
                            lastTime.HMC2 = time;
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            lastTime.NewWater2 = time;
                            break;
                        default:
                            break;
                    }
                    break;
                case CheckType.Check3:
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            lastTime.Water3 = time;
                            break;
                        case CardType.cardGeochesoilmeas:
                            lastTime.Soil3 = time;
                            break;
                        case CardType.cardGeocherockmeas:
                            lastTime.Rock3 = time;
                            break;
                        case CardType.cardGeocheHMCmeas:
                            lastTime.HMC3 = time;
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            lastTime.NewWater3 = time;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            JsonSerializer serializer = new JsonSerializer();
            // append false replaces the file's contents; the file is written as UTF-8 with a
            // 5030-character buffer.
            using (StreamWriter sw = new StreamWriter(jsonPath, false, Encoding.UTF8, 5030))
            {
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, lastTime);
                }
            }
        }

        /// <summary>
        /// Only the service matching NowCardType is queried: it loads all records and takes the
        /// smallest Samdete, or Date for the new water card. Returns DateTime.Now when that table
        /// is empty or the card type is not covered.
        /// </summary>
        public static DateTime GetMinDateTime(CardType NowCardType, CheckType NowCheckType, IService<CardRegionGeoWaSed> cardRegionGeoWaSed, IService<CardGeochesoilmeas> cardGeochesoilmeas, IService<CardGeocherockmeas> cardGeocherockmeas, IService<CardGeocheHMCmeas> cardGeocheHMCmeas, IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New)
        {
            // DateTime.Now is the fallback, e.g. an empty soil table makes ReadTimeFromJson return
            // the current time.
            DateTime time = DateTime.Now;

            switch (NowCardType)
            {
                case CardType.cardRegionGeoWaSed:
                    var waterMin = cardRegionGeoWaSed.GetAll().ToList();
                    if (waterMin.Count > 0)
                    {
                        time = waterMin.Min(p => p.Samdete);
                    }
                    break;
                case CardType.cardGeochesoilmeas:
                    var soilMin = cardGeochesoilmeas.GetAll().ToList();
                    if (soilMin.Count > 0)
                    {
                        time = soilMin.Min(p => p.Samdete);
                    }
                    break;
                case CardType.cardGeocherockmeas:
                    var rockMin = cardGeocherockmeas.GetAll().ToList();
                    if (rockMin.Count > 0)
                    {
                        time = rockMin.Min(p => p.Samdete);
                    }
                    break;
                case CardType.cardGeocheHMCmeas:
                    var HMCMin = cardGeocheHMCmeas.GetAll().ToList();
                    if (HMCMin.Count > 0)
                    {
                        time = HMCMin.Min(p => p.Samdete);
                    }
                    break;
                case CardType.cardRegionGeoWaSed_New:
                    var newWaterMin = cardRegionGeoWaSed_New.GetAll().ToList();
                    if (newWaterMin.Count > 0)
                    {
                        time = newWaterMin.Min(p => p.Date);
                    }
                    break;
                default:
                    break;
            }
            return time;
        }
    }

    /// <summary>
    /// Holds one timestamp per card type for check types 2 and 3 and is serialized as the JSON
    /// file's whole content; DateTime.MinValue means unset.
    /// </summary>
    public class LastTime
    {
        public DateTime Water2 { get; set; } = DateTime.MinValue;
        public DateTime Soil2 { get; set; } = DateTime.MinValue;
        public DateTime Rock2 { get; set; } = DateTime.MinValue;
        public DateTime HMC2 { get; set; } = DateTime.MinValue;
        public DateTime Water3 { get; set; } = DateTime.MinValue;
        public DateTime Soil3 { get; set; } = DateTime.MinValue;
        public DateTime Rock3 { get; set; } = DateTime.MinValue;
        public DateTime HMC3 { get; set; } = DateTime.MinValue;
        public DateTime NewWater2 { get; set; } = DateTime.MinValue;
        public DateTime NewWater3 { get; set; } = DateTime.MinValue;
    }
}
