/*
 * Math for Gauss–Krüger projections and geocentric conversion on the ellipsoid chosen by
 * Ellipsoid.Instance. The projection pair is forward and inverse series expansions around
 * info.CentralMeridian. The other pair converts geodetic coordinates to and from Earth-centred
 * X/Y/Z. Degrees convert to radians on entry and back on exit.
 */
using System;

namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// 坐标计算公共方法：高斯-克吕格投影正反算（X为东坐标，含500km东偏，Y为北坐标），
    /// 大地坐标与空间直角坐标互换。角度均以度表示。
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// 高斯投影反算：平面坐标转为经纬度。东坐标带有带号时（大于1000km）先去掉带号
        /// </summary>
        public static PointBLH ProjectToBL(PointModel point, EllipsoidsInfo info)
        {
            Ellipsoid ell = Ellipsoid.Instance(info.Ellipsoids);
            // e2 is the first eccentricity squared, from the semi-axes a and b. ep2 is the second
            // eccentricity squared, e2 / (1 − e2).
            double e2 = 1 - ell.b * ell.b / (ell.a * ell.a), ep2 = e2 / (1 - e2);
            // The remainder drops a zone prefix, and subtracting the 500 km false easting leaves
            // the offset from the central meridian. For example, 38,512,345.6 gives 512,345.6 and
            // then x = 12,345.6. The zone number itself is not used; the longitude comes from
            // info.CentralMeridian.
            double x = (point.X % 1000000) - 500000;
            double e1 = (1 - Math.Sqrt(1 - e2)) / (1 + Math.Sqrt(1 - e2));
            // Y is treated as meridian arc length. Dividing by the arc-length coefficient gives
            // the rectifying latitude mu, from which bf, the footpoint latitude, is expanded.
            double mu = point.Y / (ell.a * (1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256));
            double bf = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu)
                + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                + (151 * Math.Pow(e1, 3) / 96) * Math.Sin(6 * mu)
                + (1097 * Math.Pow(e1, 4) / 512) * Math.Sin(8 * mu);
            double sin = Math.Sin(bf), cos = Math.Cos(bf);
            double t = Math.Tan(bf) * Math.Tan(bf), c = ep2 * cos * cos;
            double n = ell.a / Math.Sqrt(1 - e2 * sin * sin);
            double r = ell.a * (1 - e2) / Math.Pow(1 - e2 * sin * sin, 1.5);
            // d is the east offset in units of the prime-vertical radius n at the footpoint; the
            // corrections below are series in d.
            double d = x / n;
            double b = bf - n * Math.Tan(bf) / r * (d * d / 2
                - (5 + 3 * t + 10 * c - 4 * c * c - 9 * ep2) * Math.Pow(d, 4) / 24
                + (61 + 90 * t + 298 * c + 45 * t * t - 252 * ep2 - 3 * c * c) * Math.Pow(d, 6) / 720);
            double l = (d - (1 + 2 * t + c) * Math.Pow(d, 3) / 6
                + (5 - 2 * c + 28 * t - 3 * c * c + 8 * ep2 + 24 * t * t) * Math.Pow(d, 5) / 120) / cos;
            // l is the longitude difference from the central meridian in radians, so the result is
            // converted and added back to it. Height passes through unchanged.
            return new PointBLH(Degrees(b), info.CentralMeridian + Degrees(l), point.H);
        }

        /// <summary>
        /// 高斯投影正算：经纬度转为平面坐标（不加带号）
        /// </summary>
        public static PointModel ProjectToXY(double B, double L, double H, EllipsoidsInfo info)
        {
            Ellipsoid ell = Ellipsoid.Instance(info.Ellipsoids);
            double e2 = 1 - ell.b * ell.b / (ell.a * ell.a), ep2 = e2 / (1 - e2);
            double b = Radians(B);
            double sin = Math.Sin(b), cos = Math.Cos(b);
            double t = Math.Tan(b) * Math.Tan(b), c = ep2 * cos * cos;
            double n = ell.a / Math.Sqrt(1 - e2 * sin * sin);
            // a is the longitude difference in radians scaled by cos B. At the central meridian it
            // is 0, so east is 0 and X comes out as exactly 500,000.
            double a = Radians(L - info.CentralMeridian) * cos;
            // m is the meridian arc length from the equator to latitude b, the base of the
            // northing.
            double m = ell.a * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * Math.Pow(e2, 3) / 256) * b
                - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * Math.Pow(e2, 3) / 1024) * Math.Sin(2 * b)
                + (15 * e2 * e2 / 256 + 45 * Math.Pow(e2, 3) / 1024) * Math.Sin(4 * b)
                - (35 * Math.Pow(e2, 3) / 3072) * Math.Sin(6 * b));
            double east = n * (a + (1 - t + c) * Math.Pow(a, 3) / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120);
            double north = m + n * Math.Tan(b) * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720);
            // Only the 500 km false easting is added, so ProjectToBL's modulo leaves this X
            // unchanged.
            return new PointModel(east + 500000, north, H);
        }

        /// <summary>
        /// 大地坐标转空间直角坐标，Z存于H
        /// </summary>
        public static PointModel TranslateBLHToXYZ(PointBLH point, Ellipsoids ellipsoids)
        {
            Ellipsoid ell = Ellipsoid.Instance(ellipsoids);
            double e2 = 1 - ell.b * ell.b / (ell.a * ell.a);
            double b = Radians(point.B), l = Radians(point.L);
            // n is the prime-vertical radius of curvature at this latitude.
            double n = ell.a / Math.Sqrt(1 - e2 * Math.Sin(b) * Math.Sin(b));
            return new PointModel((n + point.H) * Math.Cos(b) * Math.Cos(l),
                (n + point.H) * Math.Cos(b) * Math.Sin(l),
                (n * (1 - e2) + point.H) * Math.Sin(b));
        }

        /// <summary>
        /// 空间直角坐标转大地坐标（迭代求纬度）
        /// </summary>
        public static PointBLH TranslateXYZToBLH(double x, double y, double z, Ellipsoids ellipsoids)
        {
            Ellipsoid ell = Ellipsoid.Instance(ellipsoids);
            double e2 = 1 - ell.b * ell.b / (ell.a * ell.a);
            double p = Math.Sqrt(x * x + y * y);
            // The first latitude guess assumes zero height; p is the distance from the polar axis.
            double b = Math.Atan2(z, p * (1 - e2)), n = ell.a, h = 0;
            // A fixed ten rounds refine n, h and b together without a convergence test.
            for (int i = 0; i < 10; i++)
            {
                n = ell.a / Math.Sqrt(1 - e2 * Math.Sin(b) * Math.Sin(b));
                h = p / Math.Cos(b) - n;
                b = Math.Atan2(z, p * (1 - e2 * n / (n + h)));
            }
            // Longitude comes straight from atan2(y, x), in the range −180 to 180 degrees, and h
            // is taken from the last iteration.
            return new PointBLH(Degrees(b), Degrees(Math.Atan2(y, x)), h);
        }

        private static double Radians(double degrees) => degrees * Math.PI / 180;

        private static double Degrees(double radians) => radians * 180 / Math.PI;
    }
}
