using System;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// GPX模型
    /// </summary>
    public class GpxModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 野外样品编号
        /// </summary>
        public string SampleId { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public double Lon { get; set; }

        /// <summary>
        /// 海拔高程米
        /// </summary>
        public double Ele { get; set; }

        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 是否是样点
        /// </summary>
        public bool IfSample { get; set; }
    }
}
