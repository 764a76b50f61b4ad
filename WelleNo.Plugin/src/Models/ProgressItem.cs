/*
 * Describes a ProgressRing as bar item data. The constructors take maximum before minimum, then an
 * optional small step, and add each as text. The fluent methods save range, value, desired size,
 * auto-hide, value text and a ValueChanged handler name through SaveProperty or SaveEvent, each
 * returning the same item for chaining. All doubles are written with double.ToString in the
 * current culture.
 */
namespace WelleNo.Plugin.Models
{
    using System.Xml.Serialization;
    using DevExpress.Xpf.Layout.Core;
    using WelleNo.Plugin.Control;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class ProgressItem : BarBaseItem<WelleNo.Plugin.Control.ProgressRing, ProgressItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public ProgressItem()
        {
            // nameof gives the plain type name ProgressRing.
            ControlType = nameof(ProgressRing);
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public ProgressItem(double maximum, double minimum) : this()
        {
            // Maximum comes first in the argument list: new ProgressItem(100, 0) stores Maximum
            // 100 and Minimum 0, and swapping the arguments swaps the stored range.
            ControlProperties.Add(new ControlProperty(nameof(ProgressRing.Maximum), maximum.ToString()));
            ControlProperties.Add(new ControlProperty(nameof(ProgressRing.Minimum), minimum.ToString()));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public ProgressItem(double maximum, double minimum, double smallStep) : this(maximum, minimum)
        {
            // The three-argument form adds SmallStep after both range entries.
            ControlProperties.Add(new ControlProperty(nameof(ProgressRing.SmallStep), smallStep.ToString()));
        }

        /// <summary>
        /// 设置最大值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem Maximum(double value)
        {
            // The fluent Maximum and Minimum use the same keys that the constructors fill.
            SaveProperty(nameof(ProgressRing.Maximum), value.ToString());
            return this;
        }

        /// <summary>
        /// 设置最小值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem Minimum(double value)
        {
            SaveProperty(nameof(ProgressRing.Minimum), value.ToString());
            return this;
        }

        /// <summary>
        /// 设置小步进量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem SmallStep(double value)
        {
            SaveProperty(nameof(ProgressRing.SmallStep), value.ToString());
            return this;
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem Value(double value)
        {
            // The value is stored without being checked against Minimum or Maximum.
            SaveProperty(nameof(ProgressRing.Value), value.ToString());
            return this;
        }

        /// <summary>
        /// 设置期望宽度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem DesireWidth(double value)
        {
            SaveProperty(nameof(ProgressRing.DesireWidth), value.ToString());
            return this;
        }

        /// <summary>
        /// 设置期望高度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem DesireHeight(double value)
        {
            SaveProperty(nameof(ProgressRing.DesireHeight), value.ToString());
            return this;
        }

        /// <summary>
        /// 当值等于最大时隐藏进度条
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem AutoHideIfValueEqualMaximum(bool value)
        {
            // Saved as True or False, like the other flags below.
            SaveProperty(nameof(ProgressRing.AutoHideIfValueEqualMaximum), value.ToString());
            return this;
        }

        /// <summary>
        /// 显示内容文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem ShowValueText(bool value)
        {
            SaveProperty(nameof(ProgressRing.ShowValueText), value.ToString());
            return this;
        }

        /// <summary>
        /// 将值转换为百分比
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem IsConvertValueTextToPercentage(bool value)
        {
            SaveProperty(nameof(ProgressRing.IsConvertValueTextToPercentage), value.ToString());
            return this;
        }

        /// <summary>
        /// 显示前缀文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem PrefixValueText(string value)
        {
            // Prefix and suffix text are stored exactly as given.
            SaveProperty(nameof(ProgressRing.PrefixValueText), value);
            return this;
        }


        /// <summary>
        /// 显示后缀文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ProgressItem SuffixValueText(string value)
        {
            SaveProperty(nameof(ProgressRing.SuffixValueText), value);
            return this;
        }

        /// <summary>
        /// 事件
        /// </summary>
        /// <param name="editValueChanged"></param>
        /// <returns></returns>
        public ProgressItem ValueChanged(string editValueChanged)
        {
            // Only the handler name is stored, as an event entry for ValueChanged.
            SaveEvent(nameof(ProgressRing.ValueChanged), editValueChanged);
            return this;
        }
    }
}
