/*
 * Holds a geodetic position: latitude B and longitude L as angles plus ellipsoidal height H, all
 * set by the constructor and changeable afterwards.
 */
namespace WelleNo.Arcgis.Core.Utility
{
    class PointBLH
    {
        public PointBLH(double b, double l, double h)
        {
            this.B = b;
            this.L = l;
            this.H = h;
        }

        /// <summary>
        /// 纬度，用角表示
        /// </summary>
        public double B { get; set; }

        /// <summary>
        /// 经度，用角表示
        /// </summary>
        public double L { get; set; }

        /// <summary>
        /// 大地高
        /// </summary>
        public double H { get; set; }
    }
}
