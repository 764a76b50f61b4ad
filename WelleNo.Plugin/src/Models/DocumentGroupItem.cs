/*
 * Describes a docking document group; the DockType constructor stores the enum member's name, not
 * its number, under the DockType property.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Layout.Core;
    using DevExpress.Xpf.Ribbon;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class DocumentGroupItem : ControlItem<DevExpress.Xpf.Docking.DocumentGroup, DocumentGroupItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public DocumentGroupItem()
        {
            // nameof yields the plain name DocumentGroup, without namespace.
            ControlType = nameof(DevExpress.Xpf.Docking.DocumentGroup);
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        /// <param name="dockType"></param>
        public DocumentGroupItem(DockType dockType)
            : this()
        {
            // Enum.GetName returns null for a value that is not a defined member.
            ControlProperties.Add(new ControlProperty("DockType", System.Enum.GetName(typeof(DockType), dockType)));
        }
    }
}
