using System.ComponentModel;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 卡片类型
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// 水系沉积物采样记录卡
        /// </summary>
        [Description("水系沉积物采样记录卡")]
        cardRegionGeoWaSed,
        /// <summary>
        /// 土壤采样记录卡
        /// </summary>
        [Description("土壤采样记录卡")]
        cardGeochesoilmeas,
        /// <summary>
        /// 岩石采样记录卡
        /// </summary>
        [Description("岩石采样记录卡")]
        cardGeocherockmeas,
        /// <summary>
        /// 重砂采样记录卡
        /// </summary>
        [Description("重砂采样记录卡")]
        cardGeocheHMCmeas,
        /// <summary>
        /// 新水系沉积物采样记录卡
        /// </summary>
        [Description("新水系沉积物采样记录卡")]
        cardRegionGeoWaSed_New,
   
    }
}
