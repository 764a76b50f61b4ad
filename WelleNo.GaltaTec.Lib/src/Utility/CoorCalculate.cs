/*
 * Parses survey coordinates, converts them between projected and geographic systems through
 * ArcObjects, and computes error statistics over sets of ten readings. CoorConverter reads
 * degree-minute-second or plain numeric text, ConvertProjetToGeo projects easting/northing back to
 * geographic, and GetRefByWkid builds each spatial reference. Table rows are processed in
 * geographic degrees by CovertTabToStorage. CheckGPS records are processed in UTM units by
 * CalculateMeterError and ConvertGeoToProject, which pick a zone per longitude through Ref and
 * GetCenterLon. Each reading set yields per-axis averages, population standard deviation, and
 * maximum and mean absolute deviation from a reference point, carried in GpsError and ErrorModel.
 */
using ESRI.ArcGIS.Geometry;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class CoorCalculate
    {
        /// <summary>
        /// Formats decimal degrees as degrees, two-digit minutes and seconds rounded to two
        /// decimals; e.g. 30.5 gives "30°30′00″".
        /// </summary>
        public static string TransDegreeToDMs(double d)
        {
            // The whole-degree part goes through Convert.ToInt16, so it must fit a short.
            int du = Convert.ToInt16(Math.Truncate(d));
            d -= du;
            int fen = Convert.ToInt16(Math.Truncate(d * 60));
            // Seconds are rounded before the carry checks, so a value like 59.996 becomes 60.00
            // and is carried into the minutes.
            double miao = Math.Round(((d * 60) - fen) * 60, 2);
            if (miao >= 60)
            {
                fen += 1;
                miao -= 60;
            }
            // A minute carry can reach 60 and is then carried into the degrees.
            if (fen == 60)
            {
                fen = 0;
                du += 1;
            }
            string m = du + "°";
            if (fen < 10)
                m += "0" + fen + "′";
            else
                m += fen + "′";
            // A fractional second below 10 is padded too, e.g. 5.25 prints as "05.25″".
            if (miao < 10)
                m += "0" + miao + "″";
            else
                m += miao + "″";
            return m;
        }

        /// <summary>
        /// Rewrites each row in place. Columns 1 and 2 hold the reference longitude and latitude.
        /// The ten readings each take a group of six columns: the coordinates in the first two,
        /// their deviations from the reference written to the next two, and the last two left as
        /// they are. Summary values go to columns 64/65 (average), 67/68 (standard deviation),
        /// 70/71 (maximum absolute deviation) and 73/74 (mean absolute deviation).
        /// </summary>
        public static void CovertTabToStorage(ref DataTable table, string projectName, int centralDegree, bool ifThreeDegreeBand)
        {
            foreach (DataRow row in table.Rows)
            {
                // A cell that does not hold a non-empty string yields 0 here.
                double lon = CoorConverter(row[1]);
                double lat = CoorConverter(row[2]);
                ConvertProjetToGeo(ref lon, ref lat, projectName, centralDegree, ifThreeDegreeBand);
                row[1] = lon;
                row[2] = lat;
                List<double> lonlist = new List<double>();
                List<double> latlist = new List<double>();
                List<double> lonErrList = new List<double>();
                List<double> latErrList = new List<double>();
                // i takes 4, 10, …, 58: ten readings, each at i and i+1, with deviations at i+2
                // and i+3.
                for (int i = 4; i <= 58; i += 6)
                {
                    var tempLon = CoorConverter(row[i]);
                    var templat = CoorConverter(row[i + 1]);
                    ConvertProjetToGeo(ref tempLon, ref templat, projectName, centralDegree, ifThreeDegreeBand);
                    row[i] = tempLon;
                    row[i + 1] = templat;
                    // Deviations are in the units ConvertProjetToGeo returns, which are degrees
                    // when a projection was applied.
                    var lonErr = tempLon - lon;
                    var latErr = templat - lat;
                    row[i + 2] = lonErr;
                    row[i + 3] = latErr;
                    lonlist.Add(tempLon);
                    latlist.Add(templat);
                    lonErrList.Add(lonErr);
                    latErrList.Add(latErr);
                }
                var lonAve = lonlist.Average();
                var latAve = latlist.Average();
                row[64] = lonAve;
                row[65] = latAve;
                // Population standard deviation: the squared spread is averaged over all ten
                // readings, not divided by n − 1.
                row[67] = Math.Sqrt(lonlist.Average(p => Math.Pow(p - lonAve, 2)));
                row[68] = Math.Sqrt(latlist.Average(p => Math.Pow(p - latAve, 2)));
                row[70] = lonErrList.Max(p => Math.Abs(p));
                row[71] = latErrList.Max(p => Math.Abs(p));
                row[73] = lonErrList.Average(p => Math.Abs(p));
                row[74] = latErrList.Average(p => Math.Abs(p));
            }
        }
        /// <summary>
        /// Converts an easting/northing in place to geographic coordinates. The source system
        /// depends on projectName, centralDegree, the band width and the digit count of x. For any
        /// projectName that is neither "UTM" nor a Gauss name, x and y come back as given.
        /// projectName must not be null, because Contains is called on it.
        /// </summary>
        public static void ConvertProjetToGeo(ref double x, ref double y, string projectName, int centralDegree, bool ifThreeDegreeBand)
        {
            IPoint result = new PointClass();
            result.PutCoords(x, y);
            ISpatialReference beginSpatialReference = null;
            ISpatialReference endSpatialReference = null;
            // Digit count of the integer part of x; a leading minus sign is counted too.
            int i = ((int)x).ToString().Length;
            if (projectName == "UTM")
            {
                // An eight-digit easting loses its first two characters before projecting; i keeps
                // the value 8.
                if (i == 8)
                {
                    x = Convert.ToDouble(x.ToString().Substring(2));
                    result.PutCoords(x, y);
                }
                // An easting under six digits is left unprojected and returned unchanged.
                if (i < 6)
                {
                    return;
                }
                // Integer division on the central meridian; e.g. 105 gives 282 / 6 = 47, so WKID
                // 32648.
                beginSpatialReference = GetRefByWkid((centralDegree + 177) / 6 + 32601);
                endSpatialReference = GetRefByWkid(4326, true);
            }
            else if (projectName.Contains("Gauss") || projectName.Contains("高斯克吕格投影"))
            {
                if (ifThreeDegreeBand)
                {
                    // With a six-digit x, WKID (c − 75) / 3 + 4534 is used, otherwise + 4513; e.g.
                    // c = 117 gives 4548 or 4527.
                    beginSpatialReference = GetRefByWkid(((i == 6) ? ((centralDegree - 75) / 3 + 4534) : ((centralDegree - 75) / 3 + 4513)));
                }
                else
                {
                    // The six-degree band uses (c − 75) / 6 + 4502 or + 4491; e.g. c = 117 gives
                    // 4509 or 4498.
                    beginSpatialReference = GetRefByWkid(((i == 6) ? ((centralDegree - 75) / 6 + 4502) : ((centralDegree - 75) / 6 + 4491)));
                }

                endSpatialReference = GetRefByWkid(4490, ifGeo: true);
            }

            // Without both references, result still holds the input coordinates, so x and y are
            // written back unchanged.
            if (beginSpatialReference != null && endSpatialReference != null)
            {
                result.SpatialReference = beginSpatialReference;
                result.Project(endSpatialReference);
            }
            x = result.X;
            y = result.Y;
        }

        /// <summary>
        /// Builds a geographic system when ifGeo is set and a projected one otherwise, from a new
        /// factory on each call.
        /// </summary>
        public static ISpatialReference GetRefByWkid(int wkid, bool ifGeo = false)
        {
            ISpatialReferenceFactory spatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            ISpatialReference result;
            if (ifGeo)
                result = spatialReferenceFactory.CreateGeographicCoordinateSystem(wkid);
            else
                result = spatialReferenceFactory.CreateProjectedCoordinateSystem(wkid);
            // Only the factory's COM reference is released; the created spatial reference is
            // returned to the caller.
            Marshal.ReleaseComObject(spatialReferenceFactory);
            return result;
        }

        /// <summary>
        /// Turns a coordinate cell into decimal degrees. Non-string or empty values give 0, and
        /// text without '°' is read as a plain number. Otherwise degrees, minutes and seconds are
        /// split at '°' and '′'; e.g. "-117°30′36″" gives −(117 + 30/60 + 36/3600) = −117.51.
        /// </summary>
        private static double CoorConverter(object value)
        {
            string valueString = value as string;
            if (string.IsNullOrEmpty(valueString))
            {
                return 0;
            }
            try
            {
                var divisionvalue = 60.0;
                int pos1 = valueString.IndexOf('°');
                // Conversion errors from this plain-number path, and from the parses below, are
                // not caught and reach the caller.
                if (pos1 == -1)
                {
                    return Convert.ToDouble(valueString);
                }
                // A missing '′' gives −1, so the minute Substring gets a negative length and
                // throws ArgumentOutOfRangeException, which is turned into 0 below.
                int pos2 = valueString.IndexOf('′');
                double deg = double.Parse(valueString.Substring(0, pos1));
                double minute = double.Parse(valueString.Substring(pos1 + 1, pos2 - pos1 - 1));
                double second = Convert.ToDouble(valueString.Substring(pos2 + 1).Replace("″", ""));
                // The sign is taken from a leading '-', so a degree part of 0 or -0 keeps it.
                return Convert.ToDouble((Math.Abs(deg) + minute / divisionvalue + second / divisionvalue / divisionvalue) * (valueString.TrimStart()[0] == '-' ? -1 : 1));
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return 0;
        }

        /// <summary>
        /// Builds a GpsError from every device in gpsList. A device found in source by GpsDevice
        /// reuses the six stored error values. Otherwise its reference and ten readings are
        /// projected from geographic WKID 4326 to UTM, and the error values are computed from
        /// those. dx and dy then take, for each statistic, the largest absolute value over all
        /// devices. Any exception, including an empty gpsList making Max throw, is logged and the
        /// GpsError is returned as filled so far, with zeros by default.
        /// </summary>
        public static GpsError CalculateMeterError(List<CheckGPS> gpsList, IReadOnlyList<CheckGPS> source)
        {
            GpsError gpsError = new GpsError();
            var res = default(List<CheckGPS>);
            try
            {
                if (source == null) source = Array.Empty<CheckGPS>();
                ISpatialReference sGeoCS = GetRefByWkid(4326, true);
                res = new List<CheckGPS>();

                // sx and sy are overwritten for each device, so they end with the last device's
                // reference.
                gpsList.ForEach(gps =>
                {
                    //设备名称有缓存里有本椐坐标
                    var temp = source.FirstOrDefault(p => p.GpsDevice == gps.GpsDevice);
                    if (temp != null)
                    {
                        //获取标准坐标
                        var en = new CheckGPS();
                        // Values from source are copied without projection or recalculation.
                        gpsError.sx = temp.LmLongitude;
                        gpsError.sy = temp.LmLatitude;
                        en.CoordloMaxerr = temp.CoordloMaxerr;
                        en.CoordlaMaxerr = temp.CoordlaMaxerr;
                        en.CoordloVstanderr = temp.CoordloVstanderr;
                        en.CoordlaVstanderr = temp.CoordlaVstanderr;
                        en.CoordloAveragerr = temp.CoordloAveragerr;
                        en.CoordlaAveragerr = temp.CoordlaAveragerr;

                        res.Add(en);
                    }
                    else
                    {
                        var sPointClass = new PointClass();
                        sPointClass.PutCoords(gps.LmLongitude, gps.LmLatitude);
                        sPointClass.SpatialReference = sGeoCS;
                        // Each point is projected into the zone of its own longitude, so readings
                        // can fall in different zones.
                        sPointClass.Project(Ref(gps.LmLongitude));
                        var sx = sPointClass.X;
                        var sy = sPointClass.Y;
                        gpsError.sx = sx;
                        gpsError.sy = sy;
                        var lonlist = new List<double>();
                        var latlist = new List<double>();
                        var lonErrList = new List<double>();
                        var latErrList = new List<double>();
                        for (int i = 1; i <= 10; i++)
                        {
                            var point = new PointClass();
                            // Reads properties Coord1Lo/Coord1La through Coord10Lo/Coord10La by
                            // reflection and unboxes them as double.
                            var lon = (double)gps.GetType().GetProperty($"Coord{i}Lo").GetValue(gps);
                            var lat = (double)gps.GetType().GetProperty($"Coord{i}La").GetValue(gps);
                            point.PutCoords(lon, lat);
                            point.SpatialReference = sGeoCS;
                            point.Project(Ref(lon));
                            lon = point.X;
                            lat = point.Y;
                            // Deviation from the projected reference point, in projected units.
                            var lonErr = lon - sx;
                            var latErr = lat - sy;
                            lonlist.Add(lon);
                            latlist.Add(lat);
                            lonErrList.Add(lonErr);
                            latErrList.Add(latErr);
                        }


                        var lonAve = lonlist.Average();
                        var latAve = latlist.Average();
                        var r = new CheckGPS();
                        r.CoordloMaxerr = lonErrList.Max(p => Math.Abs(p));
                        r.CoordlaMaxerr = latErrList.Max(p => Math.Abs(p));

                        // Population standard deviation of the readings about their own mean, not
                        // about the reference.
                        r.CoordloVstanderr = Math.Sqrt(lonlist.Average(p => Math.Pow(p - lonAve, 2)));
                        r.CoordlaVstanderr = Math.Sqrt(latlist.Average(p => Math.Pow(p - latAve, 2)));
                        r.CoordloAveragerr = lonErrList.Average(p => Math.Abs(p));
                        r.CoordlaAveragerr = latErrList.Average(p => Math.Abs(p));
                        res.Add(r);
                    }

                });

                // For each statistic, the worst device sets the value; e.g. maximum deviations of
                // 0.4 and −1.2 give D = 1.2.
                gpsError.dx = new ErrorModel { D = res.Max(p => Math.Abs(p.CoordloMaxerr)), Std = res.Max(p => Math.Abs(p.CoordloVstanderr)), AveD = res.Max(p => Math.Abs(p.CoordloAveragerr)) };
                gpsError.dy = new ErrorModel { D = res.Max(p => Math.Abs(p.CoordlaMaxerr)), Std = res.Max(p => Math.Abs(p.CoordlaVstanderr)), AveD = res.Max(p => Math.Abs(p.CoordlaAveragerr)) };
            }
            catch (Exception ex)
            {
                AppHost.Current.Logger?.Debug(ex);
            }

            return gpsError;
        }

        /// <summary>
        /// Projects a point to UTM only when |x| &lt; 180 and |y| &lt; 90; e.g. (117.2, 31.8) is
        /// projected. Coordinates such as (500000, 3500000) are returned as given, with no spatial
        /// reference set.
        /// </summary>
        public static PointClass ConvertGeoToProject(double x, double y)
        {
            ISpatialReference sGeoCS = GetRefByWkid(4326, true);
            PointClass pPointClass = new PointClass();
            pPointClass.PutCoords(x, y);
            if (Math.Abs(x) < 180 && Math.Abs(y) < 90)
            {
                pPointClass.SpatialReference = sGeoCS;
                pPointClass.Project(Ref(x));
            }
            return pPointClass;
        }

        /// <summary>
        /// Returns a clone of gps with the reference point and ten readings projected. The clone
        /// also gets per-reading deviations in CoordNLoerr/CoordNLaerr, averages in
        /// CoordloEaverage/CoordlaEaverage, and the same error statistics as CalculateMeterError.
        /// On an exception the clone is returned with whatever was set before it.
        /// </summary>
        public static CheckGPS ConvertGeoToProject(CheckGPS gps)
        {
            var res = gps.Clone() as CheckGPS;
            try
            {
                //本椐点坐标投影
                var temp = CoorCalculate.ConvertGeoToProject(gps.LmLongitude, gps.LmLatitude);
                res.LmLongitude = temp.X;
                res.LmLatitude = temp.Y;

                var lonlist = new List<double>();
                var latlist = new List<double>();
                var lonErrList = new List<double>();
                var latErrList = new List<double>();
                // Values are read from the original gps and written to the clone, so gps itself is
                // not modified.
                for (int i = 1; i <= 10; i++)
                {
                    var lon = (double)gps.GetType().GetProperty($"Coord{i}Lo").GetValue(gps);
                    var lat = (double)gps.GetType().GetProperty($"Coord{i}La").GetValue(gps);

                    var point = CoorCalculate.ConvertGeoToProject(lon, lat);
                    res.GetType().GetProperty($"Coord{i}Lo").SetValue(res, point.X);
                    res.GetType().GetProperty($"Coord{i}La").SetValue(res, point.Y);
                    lonlist.Add(point.X);
                    latlist.Add(point.Y);
                    var lonErr = point.X - temp.X;
                    var latErr = point.Y - temp.Y;
                    lonErrList.Add(lonErr);
                    latErrList.Add(latErr);
                    res.GetType().GetProperty($"Coord{i}Loerr").SetValue(res, lonErr);
                    res.GetType().GetProperty($"Coord{i}Laerr").SetValue(res, latErr);
                }

                var lonAve = lonlist.Average();
                var latAve = latlist.Average();
                // The averages stored here are of the projected readings themselves, not of their
                // deviations.
                res.CoordloEaverage = lonAve;
                res.CoordlaEaverage = latAve;
                res.CoordloMaxerr = lonErrList.Max(p => Math.Abs(p));
                res.CoordlaMaxerr = latErrList.Max(p => Math.Abs(p));

                // Population standard deviation, dividing by the ten readings.
                res.CoordloVstanderr = Math.Sqrt(lonlist.Average(p => Math.Pow(p - lonAve, 2)));
                res.CoordlaVstanderr = Math.Sqrt(latlist.Average(p => Math.Pow(p - latAve, 2)));
                res.CoordloAveragerr = lonErrList.Average(p => Math.Abs(p));
                res.CoordlaAveragerr = latErrList.Average(p => Math.Abs(p));
            }
            catch (Exception ex)
            {
                AppHost.Current.Logger?.Debug(ex);
            }

            return res;
        }

        /// <summary>
        /// Returns the central meridian of the six-degree zone holding lon, with the sign kept. For
        /// example, 117.2 gives floor(19.53) × 6 + 3 = 117, and −70 gives −(11 × 6 + 3) = −69. A
        /// value exactly on a boundary such as 6 maps to the next zone's 9.
        /// </summary>
        private static int GetCenterLon(double lon)
        {
            if (lon == 0)
                return 0;
            else
                return Convert.ToInt32(Math.Sign(lon) * (Math.Floor(Math.Abs(lon) / 6.0) * 6 + 3));
        }

        /// <summary>
        /// Used for every projection to metres here, with each point's own longitude; e.g. −70
        /// gives (−69 + 177) / 6 + 32601 = 32619.
        /// </summary>
        private static ISpatialReference Ref(double lon)
        {
            // Always northern-hemisphere UTM, with 32600 plus the zone; e.g. a central meridian of
            // 117 gives zone 50, WKID 32650, as in ConvertProjetToGeo.
            return GetRefByWkid((GetCenterLon(lon) + 177) / 6 + 32601);
        }
    }

    /// <summary>
    /// Result of CalculateMeterError: sx and sy hold the last device's reference coordinates, and
    /// dx and dy hold the per-axis worst-case statistics.
    /// </summary>
    public class GpsError
    {
        public double sx
        {
            get; set;
        }
        public double sy
        {
            get; set;
        }
        /// <summary>
        /// Initialised so dx and dy are not null even when the calculation fails before they are
        /// set.
        /// </summary>
        public ErrorModel dx { get; set; } = new ErrorModel();
        public ErrorModel dy { get; set; } = new ErrorModel();
    }
    /// <summary>
    /// Per-axis worst values: D is the largest absolute deviation, Std the largest standard
    /// deviation, and AveD the largest mean absolute deviation.
    /// </summary>
    public class ErrorModel
    {
        public double D { get; set; }
        public double Std { get; set; }
        public double AveD { get; set; }
    }
}
