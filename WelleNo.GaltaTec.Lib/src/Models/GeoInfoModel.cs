using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Converters;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 地质信息模型
    /// </summary>
    public class GeoInfoModel
    {
        /// <summary>
        /// Id
        /// </summary>
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "IdString")]
        public int ID { get; set; }

        /// <summary>
        /// 野外样品编号
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "SampleNumber")]
        public string SampleNo { get; set; }

        /// <summary>
        /// 拟合前经纬坐标对应地质信息
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Pre_SiteStr")]
        [FontColor(null, typeof(ExcelFontColorConverter))]
        public string Pre_Site_Geology { get; set; }

        /// <summary>
        /// 拟合后经纬坐标对应地质信息
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Post_SiteeStr")]
        [FontColor(null, typeof(ExcelFontColorConverter))]
        public string Post_Site_Geology { get; set; }
    }
}
