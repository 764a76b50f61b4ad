/*
 * Holds one data-binding switch, read through the single shared Current instance;
 * AutoSetControlStatus starts enabled.
 */
namespace WelleNo.Plugin
{
    using WelleNo.Plugin.Models;

    /// <summary>
    /// 数据绑定配置
    /// </summary>
    public class DataBindingOptions
    {
        DataBindingOptions()
        {
        }

        internal static DataBindingOptions Current { get; } = new DataBindingOptions();

        /// <summary>
        /// 是否自动填充实体项      
        /// </summary>
        public bool AutoSetControlStatus { get; set; } = true;
    }

}
