/*
 * Describes a docking layout group with control type LayoutGroup; the DockType constructor adds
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
    public class LayoutGroupItem : ControlItem<DevExpress.Xpf.Docking.LayoutGroup, LayoutGroupItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public LayoutGroupItem()
        {
            ControlType = nameof(DevExpress.Xpf.Docking.LayoutGroup);
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        /// <param name="dockType"></param>
        public LayoutGroupItem(DockType dockType)
            : this()
        {
            // Added to the list directly; Enum.GetName gives null for an undefined value.
            ControlProperties.Add(new ControlProperty("DockType", System.Enum.GetName(typeof(DockType), dockType)));
        }
    }
}
