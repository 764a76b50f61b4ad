/*
 * Generic base that gives docking layout items fluent setters. Each setter saves one property as
 * text through SaveProperty under the matching BaseLayoutItem or LayoutGroup member name. It then
 * returns this cast to TControlItem, so chained calls keep the derived type. The cast uses as, so
 * it yields null if the runtime object is not a TControlItem. Bools are saved as True or False,
 * and doubles are formatted with the current culture.
 */
namespace WelleNo.Plugin.Models
{
    using System.Windows;
    using System.Xml.Serialization;
    using DevExpress.Xpf.Layout.Core;

    /// <summary>
    /// TControlItem is the derived item type returned by every setter; TControl must be a WPF
    /// DependencyObject.
    /// </summary>
    public class LayoutBaseItem<TControl, TControlItem, TSubControlItem> :
        ControlItem<TControl, TControlItem, TSubControlItem>
        where TControl : DependencyObject
        where TControlItem : ControlItem<TControl, TControlItem, TSubControlItem>
        where TSubControlItem : ControlItem
    {
        /// <summary>
        /// 对齐方式
        /// </summary>
        /// <param name="dockType"></param>
        /// <returns></returns>
        public TControlItem DockType(DockType dockType)
        {
            // The enum member's name is stored, not its number; an undefined value gives null.
            SaveProperty("DockType", System.Enum.GetName(typeof(DockType), dockType));
            return this as TControlItem;
        }

        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem Caption(string value)
        {
            // Caption is stored exactly as given, with no conversion.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.Caption), value);
            return this as TControlItem;
        }

        /// <summary>
        /// 设置标签页标题
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem TabCaption(string value)
        {
            // TabCaption is saved under its own key, separate from Caption.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.TabCaption), value);
            return this as TControlItem;
        }

        /// <summary>
        /// 设置快捷菜单
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowContextMenu(bool value)
        {
            // The permission setters from here on all store the bool's text form, so
            // AllowDrag(false) saves AllowDrag as False.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowContextMenu), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可作为拖移源
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowDrag(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowDrag), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可作为拖放目标
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowDrop(bool value)
        {
            // AllowDrop and AllowDrag are independent keys, one for acting as a drop target and
            // one for acting as a drag source.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowDrop), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可移动
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowMove(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowMove), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可停靠
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowDock(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowDock), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可浮动
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowFloat(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowFloat), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可最大化
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowMaximize(bool value)
        {
            // Maximize and minimize permissions are saved as two independent flags.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowMaximize), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否可最小化
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowMinimize(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowMinimize), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否显示关闭按钮
        /// </summary>
        /// <param name="value"></param>
        public TControlItem AllowClose(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowClose), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否隐藏
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem AllowHide(bool value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.AllowHide), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否显示Caption标题
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem ShowCaption(bool value)
        {
            // ShowCaption's key comes from BaseLayoutItem, like the permission flags above.
            SaveProperty(nameof(DevExpress.Xpf.Docking.BaseLayoutItem.ShowCaption), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置是否显示边框
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem ShowBorder(bool value)
        {
            // ShowBorder uses a literal key because no nameof is taken for it here.
            SaveProperty("ShowBorder", value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置宽度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem Width(double value)
        {
            // Width and Height take their keys from LayoutGroup; 150.5 is saved as 150.5 or 150,5
            // depending on the current culture.
            SaveProperty(nameof(DevExpress.Xpf.Docking.LayoutGroup.Width), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置高度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem Height(double value)
        {
            SaveProperty(nameof(DevExpress.Xpf.Docking.LayoutGroup.Height), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置宽度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem ItemWidth(GridLength value)
        {
            // GridLength text comes from its converter with the invariant culture, so Auto stays
            // Auto, 2 star becomes 2*, and 100 pixels becomes 100.
            SaveProperty(nameof(DevExpress.Xpf.Docking.LayoutGroup.ItemWidth), value.ToString());
            return this as TControlItem;
        }

        /// <summary>
        /// 设置高度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public TControlItem ItemHeight(GridLength value)
        {
            // ItemHeight is saved in the same GridLength text form as ItemWidth.
            SaveProperty(nameof(DevExpress.Xpf.Docking.LayoutGroup.ItemHeight), value.ToString());
            return this as TControlItem;
        }

    }
}
