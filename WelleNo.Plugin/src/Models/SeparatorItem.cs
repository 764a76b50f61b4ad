namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Bars;

    /// <summary>
    /// 分隔符模型      
    /// </summary>
    public class SeparatorItem : BarBaseItem<DevExpress.Xpf.Bars.BarItemSeparator, SeparatorItem, ControlItem>
    {
        /// <summary>
        /// 初始化  
        /// </summary>
        public SeparatorItem()
        {
            // The type name is stored through nameof, so it follows renames of BarItemSeparator.
            ControlType = $"{nameof(DevExpress.Xpf.Bars.BarItemSeparator)}";
        }
    }
}
