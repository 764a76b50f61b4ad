/*
 * Describes a ribbon button group; the constructor records its control type as the plain name
 * BarButtonGroup, without namespace.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class ButtonGroupItem : BarBaseItem<DevExpress.Xpf.Ribbon.BarButtonGroup, ButtonGroupItem, ControlItem>
    {
        /// <summary>
        /// 初始化  
        /// </summary>
        public ButtonGroupItem()
        {
            ControlType = $"{nameof(DevExpress.Xpf.Ribbon.BarButtonGroup)}";
        }
    }
}
