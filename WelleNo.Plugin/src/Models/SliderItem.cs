/*
 * Describes a track bar edit item. The constructors take maximum before minimum, then an optional
 * small step. The fluent methods save range, edit value, width, height and an EditValueChanged
 * handler name, returning the same item for chaining.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Bars;

    /// <summary>
    /// The TControl argument is BarEditItem, while the stored control type names the track bar
    /// variant.
    /// </summary>
    public class SliderItem : BarBaseItem<DevExpress.Xpf.Bars.BarEditItem, SliderItem, ControlItem>
    {
        /// <summary>
        /// 初始化  
        /// </summary>
        public SliderItem()
        {
            // BarTrackEditItem is a literal because the generic argument is the general
            // BarEditItem.
            ControlType = "BarTrackEditItem";
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public SliderItem(double maximum, double minimum) : this()
        {
            // Range keys are literals, unlike ProgressItem's nameof keys; new SliderItem(10, 1)
            // stores Maximum 10 and Minimum 1, formatted with the current culture.
            ControlProperties.Add(new ControlProperty("Maximum", maximum.ToString()));
            ControlProperties.Add(new ControlProperty("Minimum", minimum.ToString()));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public SliderItem(double maximum, double minimum, double smallStep) : this(maximum, minimum)
        {
            // SmallStep follows the two range entries.
            ControlProperties.Add(new ControlProperty("SmallStep", smallStep.ToString()));
        }

        /// <summary>
        /// 设置最大值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SliderItem Maximum(double value)
        {
            SaveProperty("Maximum", value.ToString());
            return this;
        }

        /// <summary>
        /// 设置最小值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SliderItem Minimum(double value)
        {
            SaveProperty("Minimum", value.ToString());
            return this;
        }

        /// <summary>
        /// 设置小步进量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SliderItem SmallStep(double value)
        {
            SaveProperty("SmallStep", value.ToString());
            return this;
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="editValue"></param>
        /// <returns></returns>
        public SliderItem EditValue(string editValue)
        {
            // EditValue and EditValueChanged take their keys from BaseEdit, while width and height
            // take theirs from BarEditItem.
            SaveProperty(nameof(DevExpress.Xpf.Editors.BaseEdit.EditValue), editValue);
            return this;
        }

        /// <summary>
        /// 设置编辑框宽度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public SliderItem EditWidth(double width)
        {
            SaveProperty(nameof(BarEditItem.EditWidth), width.ToString());
            return this;
        }

        /// <summary>
        /// 设置编辑框高度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public SliderItem EditHeight(double width)
        {
            SaveProperty(nameof(BarEditItem.EditHeight), width.ToString());
            return this;
        }

        /// <summary>
        /// 事件
        /// </summary>
        /// <param name="editValueChanged"></param>
        /// <returns></returns>
        public SliderItem EditValueChanged(string editValueChanged)
        {
            // Only the handler name is stored, as an event entry.
            SaveEvent(nameof(DevExpress.Xpf.Editors.BaseEdit.EditValueChanged), editValueChanged);
            return this;
        }
    }
}
