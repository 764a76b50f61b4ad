namespace WelleNo.Arcgis.Core.Utility
{    /// <summary>
     /// 用于记录点对象的类
     /// </summary>
    public class PointModel
    {
        /// <summary>
        /// 点名称
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// X坐标
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Z坐标
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public PointModel()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointModel(double x, double y, double z)
        {
            // H holds the third coordinate: height for projected and geodetic points, and
            // geocentric Z in the seven-parameter step. This constructor leaves PointName null.
            this.X = x;
            this.Y = y;
            this.H = z;
        }
    }
}
