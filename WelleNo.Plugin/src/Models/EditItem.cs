/*
 * Describes a bar edit item; the constructor can seed EditValue, and the fluent methods save
 * EditValue, width, height and an EditValueChanged handler name, each returning the same item.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Bars;

    /// <summary>
    /// 默认编辑器模型      
    /// </summary>
    public class EditItem : BarBaseItem<DevExpress.Xpf.Bars.BarEditItem, EditItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public EditItem()
        {
            ControlType = $"{nameof(DevExpress.Xpf.Bars.BarEditItem)}";
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public EditItem(string editValue) : this()
        {
            // The constructor adds EditValue to the list directly, while the fluent EditValue goes
            // through SaveProperty.
            ControlProperties.Add(new ControlProperty(nameof(BarEditItem.EditValue), editValue));
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="editValue"></param>
        /// <returns></returns>
        public EditItem EditValue(string editValue)
        {
            SaveProperty(nameof(BarEditItem.EditValue), editValue);
            return this;
        }

        /// <summary>
        /// 设置编辑框宽度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public EditItem EditWidth(double width)
        {
            // Width and height are stored with double.ToString in the current culture, so 12.5 may
            // become 12,5 under some cultures.
            SaveProperty(nameof(BarEditItem.EditWidth), width.ToString());
            return this;
        }

        /// <summary>
        /// 设置编辑框高度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public EditItem EditHeight(double width)
        {
            SaveProperty(nameof(BarEditItem.EditHeight), width.ToString());
            return this;
        }

        /// <summary>
        /// 事件
        /// </summary>
        /// <param name="editValueChanged"></param>
        /// <returns></returns>
        public EditItem EditValueChanged(string editValueChanged)
        {
            // Only the handler's name is stored, as text, against the EditValueChanged event.
            SaveEvent(nameof(BarEditItem.EditValueChanged), editValueChanged);
            return this;
        }
    }
}
