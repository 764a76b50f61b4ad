namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// 坐标系信息
    /// </summary>
    public class EllipsoidsInfo
    {
        #region 属性
        /// <summary>
        /// 投影带，6度带，3度带
        /// </summary>
        public int ZoneWidth
        {
            get; set;
        }

        /// <summary>
        /// 中央子午线
        /// </summary>
        public double CentralMeridian
        {
            get; set;
        }

        /// <summary>
        /// 参考球
        /// </summary>
        public Ellipsoids Ellipsoids
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// 坐标系信息
        /// </summary>
        /// <param name="zoneWidth">投影带，6度带，3度带</param>
        /// <param name="centralMeridian">中央子午线</param>
        /// <param name="e">参考球</param>
        public EllipsoidsInfo(int zoneWidth, double centralMeridian, Ellipsoids e)
        {
            // The initial instance reads the input XY and the target instance writes the output
            // XY. Only the Ellipsoids value is passed to the geocentric conversions.
            this.ZoneWidth = zoneWidth;
            this.CentralMeridian = centralMeridian;
            this.Ellipsoids = e;
        }
    }
}
