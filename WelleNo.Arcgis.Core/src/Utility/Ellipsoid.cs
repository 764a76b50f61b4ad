/*
 * Builds a reference ellipsoid from its semi-major axis a and semi-minor axis b, deriving first
 * eccentricity e, second eccentricity e2 and flattening f in the constructor; Instance returns a
 * new object with fixed axes for each Ellipsoids value.
 */
using System;

namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// 不同坐标系对应的椭球体（长半轴，短半轴）
    /// </summary>
    class Ellipsoid
    {
        public Ellipsoid()
        {
        }

        public Ellipsoid(double a, double b)
        {
            this.a = a;
            this.b = b;
            this.e = Math.Sqrt(a * a - b * b) / a;
            // e2 works out to sqrt(a²−b²)/b; for CGCS2000, f = (6378137 − 6356752.314)/6378137 ≈
            // 0.0033528. Setting a or b later leaves e, e2 and f unchanged.
            this.e2 = this.e / Math.Sqrt(1 - e * e);
            this.f = (a - b) / a;
        }

        /// <summary>
        /// 半长轴的属性
        /// </summary>
        public double a { get; set; }

        /// <summary>
        /// 短半轴的属性
        /// </summary>
        public double b { get; set; }

        /// <summary>
        /// 偏心率
        /// </summary>
        public double e { get; set; }

        /// <summary>
        /// 偏心率
        /// </summary>
        public double e2 { get; set; }

        /// <summary>
        /// 扁率
        /// </summary>
        public double f { get; set; }

        public static Ellipsoid Instance(Ellipsoids ellipsoidstype)
        {
            switch (ellipsoidstype)
            {
                case Ellipsoids.XiAn1980:
                    return new Ellipsoid(6378140.0, 6356755.2881575282);

                case Ellipsoids.CGCS2000:
                    return new Ellipsoid(6378137.0, 6356752.3141403561);

                case Ellipsoids.BeiJing1954:
                    return new Ellipsoid(6378245.0, 6356863.0187730473);

                case Ellipsoids.WGS1984:
                    return new Ellipsoid(6378137.0, 6356752.3142451793);

                default:
                    // Any other value gets the same axes as CGCS2000.
                    return new Ellipsoid(6378137.0, 6356752.3141403561);
            }
        }

    }
}
