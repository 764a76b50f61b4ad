/*
 * Converts between WGS84 longitude/latitude and Web Mercator tile indices at a zoom level, on a
 * grid of 2^zoom tiles per side where x grows eastward and y grows southward.
 */
using System;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class GoogleTile
    {
        public static GoogleTile XyToTile(double x, double y, int z)
        {
            return new GoogleTile()
            {
                //经纬度转瓦片编码
                x = GoogleTile.LonToX(x, z),
                y = GoogleTile.LatToY(y, z),
                z = z
            };
        }
        public double x { get; set; }
        public double y { get; set; }
        public int z { get; set; }

        /// <summary>
        /// Floors to the row containing lat, e.g. lat 0 at zoom 1: tan 0 + 1/cos 0 = 1, log 1 = 0,
        /// so (1 - 0)/2 * 2 = 1.
        /// </summary>
        public static double LatToY(double lat, int zoom)
        {
            return Convert.ToDouble(Math.Floor((1 - Math.Log(Math.Tan(lat * Math.PI / 180) + 1 / Math.Cos(lat * Math.PI / 180)) / Math.PI) / 2 * Math.Pow(2, zoom)));
        }
        public static double LonToX(double lon, int zoom)
        {
            return Convert.ToDouble(Math.Floor((lon + 180) / 360 * Math.Pow(2, zoom)));
        }

        /// <summary>
        /// Returns the west edge of column x, e.g. x 1 at zoom 1 gives 1/2 * 360 - 180 = 0; YToLat
        /// likewise returns the north edge of row y.
        /// </summary>
        public static double XToLon(double x, int zoom)
        {
            return Convert.ToDouble(x / Math.Pow(2.0, zoom) * 360.0 - 180);
        }

        public static double YToLat(double y, int zoom)
        {
            return Convert.ToDouble((Math.Atan(Math.Pow(Math.E, (1 - 2 * y / Math.Pow(2, zoom)) * Math.PI)) - Math.PI / 4) * 2 * 180 / Math.PI);
        }
    }
}
