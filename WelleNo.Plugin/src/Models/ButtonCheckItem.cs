/*
 * Describes a BarCheckItem. The constructors chain, so the content, then a LargeGlyph image path,
 * then an ItemClick handler are added in that order.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.Models
{
    /// <summary>
    /// 按钮-功能开关类型
    /// </summary>
    public class ButtonCheckItem : BarBaseItem<BarCheckItem, ButtonCheckItem, ControlItem>
    {
        public ButtonCheckItem()
        {
            ControlType = nameof(BarCheckItem);
        }
        public ButtonCheckItem(string content) : this()
        {
            ControlProperties.Add(new ControlProperty("Content", content));
        }

        public ButtonCheckItem(string content, string imageFile) : this(content)
        {
            ControlProperties.Add(new ControlProperty("LargeGlyph", imageFile));
        }

        public ButtonCheckItem(string content, string imageFile, string itemClickHandler) : this(content, imageFile)
        {
            ControlEvents.Add(new ControlEvent("ItemClick", itemClickHandler));
        }

        public ButtonCheckItem IsChecked(bool value)
        {
            // bool.ToString gives "True" or "False", which Boolean.Parse accepts.
            SaveProperty("IsChecked", value.ToString());
            return this;
        }
    }
}
