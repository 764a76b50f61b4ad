/*
 * Two bar item descriptions. One is a check item with content, image, click handler and a fluent
 * IsChecked; the other is a combo box item whose fluent methods save items, width and height as
 * text through SaveProperty.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Bars;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Extension;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class CheckBoxItem : BarBaseItem<DevExpress.Xpf.Bars.BarCheckItem, CheckBoxItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public CheckBoxItem()
        {
            // The control type is the literal CheckEdit rather than the BarCheckItem type name.
            ControlType = $"CheckEdit";
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public CheckBoxItem(string content) : this()
        {
            ControlProperties.Add(new ControlProperty(nameof(BarCheckItem.Content), content));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public CheckBoxItem(string content, string imageFile) : this(content)
        {
            ControlProperties.Add(new ControlProperty(nameof(BarCheckItem.LargeGlyph), imageFile));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public CheckBoxItem(string content, string imageFile, string itemClickHandler) : this(content, imageFile)
        {
            ControlEvents.Add(new ControlEvent(nameof(BarCheckItem.ItemClick), itemClickHandler));
        }

        /// <summary>
        /// 是否默认选中
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public CheckBoxItem IsChecked(bool value)
        {
            // The bool is saved in its text form, True or False.
            SaveProperty(nameof(BarCheckItem.IsChecked), value.ToString());
            return this;
        }
    }

    /// <summary>
    /// Describes a combo box bar edit item; each fluent method saves one property and returns the
    /// same item for chaining.
    /// </summary>
    public class ComboItem : BarBaseItem<DevExpress.Xpf.Bars.BarEditItem, ComboItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public ComboItem()
        {
            // The control type is the literal BarComboBoxEditItem, not the name of the BarEditItem
            // generic argument.
            ControlType = "BarComboBoxEditItem";
        }


        /// <summary>
        /// 初始数据    
        /// </summary>
        public ComboItem Items(params string[] itemsSource)
        {
            // Entries are joined into one string with semicolons, so A, B and C become A;B;C.
            SaveProperty("Items", itemsSource.AggregateOrDefault((x, y) => x + ";" + y));
            return this;
        }

        /// <summary>
        /// 初始数据    
        /// </summary>
        public ComboItem Items(System.Collections.Generic.IEnumerable<string> itemsSource)
        {
            // Same joining as the array overload, for any sequence of strings.
            SaveProperty("Items", itemsSource.AggregateOrDefault((x, y) => x + ";" + y));
            return this;
        }

        /// <summary>
        /// 设置编辑框宽度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public ComboItem EditWidth(double width)
        {
            // Width and height are stored with double.ToString, which formats with the current
            // culture.
            SaveProperty(nameof(BarEditItem.EditWidth), width.ToString());
            return this;
        }

        /// <summary>
        /// 设置编辑框高度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public ComboItem EditHeight(double width)
        {
            SaveProperty(nameof(BarEditItem.EditHeight), width.ToString());
            return this;
        }
    }
}
