/*
 * Describes a WPF context menu item. The constructors chain to add Header, then an icon path, then
 * a Click handler name. The fluent Header, Icon and Click methods save the same keys through
 * SaveProperty and SaveEvent and return the item.
 */
namespace WelleNo.Plugin.Models
{
    using System.Windows.Controls;
    using System.Xml.Serialization;

    /// <summary>
    /// 右键菜单
    /// </summary>
    public class MenuFlyoutItem : ControlItem<MenuItem, MenuFlyoutItem, ControlItem>
    {
        /// <summary>
        /// 初始化  
        /// </summary>
        public MenuFlyoutItem()
        {
            // The control type is the plain name MenuItem, the WPF menu item class.
            ControlType = nameof(MenuItem);
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public MenuFlyoutItem(string header) : this()
        {
            ControlProperties.Add(new ControlProperty(nameof(MenuItem.Header), header));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public MenuFlyoutItem(string header, string iconFile) : this(header)
        {
            // The icon is kept as a file path string under the Icon key.
            ControlProperties.Add(new ControlProperty(nameof(MenuItem.Icon), iconFile));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public MenuFlyoutItem(string header, string iconFile, string click) : this(header, iconFile)
        {
            ControlEvents.Add(new ControlEvent(nameof(MenuItem.Click), click));
        }

        /// <summary>
        /// 描述
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public MenuFlyoutItem Header(string value)
        {
            SaveProperty(nameof(MenuItem.Header), value);
            return this;
        }

        /// <summary>
        /// Icon
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public MenuFlyoutItem Icon(string value)
        {
            SaveProperty(nameof(MenuItem.Icon), value);
            return this;
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public MenuFlyoutItem Click(string value)
        {
            // Click is saved as an event entry holding the handler's name, not as a property.
            SaveEvent(nameof(MenuItem.Click), value);
            return this;
        }
    }
}
