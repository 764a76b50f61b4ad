using WelleNo.Document.Attributes.Common;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// GPX打印模型
    /// </summary>
    public class GpxWordModel
    {
        /// <summary>
        /// 项目名称
        /// </summary>
        public string PrjName { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// 工作地点
        /// </summary>
        public string WorkPlace { get; set; }

        /// <summary>
        /// 工作日期
        /// </summary>
        public string WorkDate { get; set; }

        /// <summary>
        /// 样点编号
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// gpx轨迹图
        /// </summary>
        [ImageMaxSize(14.59f, 20.62f)]
        public System.IO.Stream Map { get; set; }

        /// <summary>
        /// gpx数据表
        /// </summary>
        public List<GpxModel> GpxData { get; set; }

        /// <summary>
        /// 调查人
        /// </summary>
        public string Investigator { get; set; }

        /// <summary>
        /// 校核人
        /// </summary>
        public string Checker { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Insititute { get; set; }
    }
}
