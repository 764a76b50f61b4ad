/*
 * Describes a docking layout panel with control type LayoutPanel; the DockType constructor adds
 * the enum member's name under DockType.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Layout.Core;
    using DevExpress.Xpf.Ribbon;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class LayoutPanelItem : ControlItem<DevExpress.Xpf.Docking.LayoutPanel, LayoutPanelItem, ControlItem>
    {
        /// <summary>
        /// 初始化  
        /// </summary>
        public LayoutPanelItem()
        {
            ControlType = nameof(DevExpress.Xpf.Docking.LayoutPanel);
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        /// <param name="dockType"></param>
        public LayoutPanelItem(DockType dockType)
            : this()
        {
            // Added to the list directly; Enum.GetName gives null for an undefined value.
            ControlProperties.Add(new ControlProperty("DockType", System.Enum.GetName(typeof(DockType), dockType)));
        }
    }
}
