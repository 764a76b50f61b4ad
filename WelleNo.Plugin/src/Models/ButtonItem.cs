/*
 * Describes a bar button as data: the constructors chain, so each one adds one more entry to the
 * property and event lists, first Content, then a large glyph path, then an ItemClick handler
 * name.
 */
namespace WelleNo.Plugin.Models
{
    using System;
    using System.Xml.Serialization;
    using DevExpress.Xpf.Bars;

    /// <summary>
    /// 控件项模型      
    /// </summary>
    public class ButtonItem : BarBaseItem<DevExpress.Xpf.Bars.BarButtonItem, ButtonItem, ControlItem>
    {

        /// <summary>
        /// 初始化  
        /// </summary>
        public ButtonItem()
        {
            ControlType = $"{nameof(DevExpress.Xpf.Bars.BarButtonItem)}";
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public ButtonItem(string content) : this()
        {
            // Property names come from nameof, so the keys stay in step with BarButtonItem's
            // members.
            ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.Content), content));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public ButtonItem(string content, string imageFile) : this(content)
        {
            // The image path is stored under LargeGlyph in this chain.
            ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.LargeGlyph), imageFile));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        public ButtonItem(string content, string imageFile, string itemClickHandler) : this(content, imageFile)
        {
            ControlEvents.Add(new ControlEvent(nameof(BarButtonItem.ItemClick), itemClickHandler));
        }

        /// <summary>
        /// 初始化  
        /// </summary>
        /// <param name="content"></param>
        /// <param name="imageFile"></param>
        /// <param name="size"></param>
        /// <param name="itemClickHandler"></param>
        public ButtonItem(string content, string imageFile, GlyphSize size, string itemClickHandler) :
            this(content)
        {
            // This constructor chains only to the content one, so the glyph property is picked by
            // size below; the size itself is stored by enum name.
            ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.GlyphSize), Enum.GetName(typeof(GlyphSize), size)));

            // Small maps to Glyph, Medium to MediumGlyph, and Default, Large and Custom all to
            // LargeGlyph; for example, size Small with a.png adds GlyphSize Small and Glyph a.png.
            // Any other value adds no image entry.
            switch (size)
            {
                case DevExpress.Xpf.Bars.GlyphSize.Default:
                    ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.LargeGlyph), imageFile));
                    break;
                case DevExpress.Xpf.Bars.GlyphSize.Small:
                    ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.Glyph), imageFile));
                    break;
                case DevExpress.Xpf.Bars.GlyphSize.Medium:
                    ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.MediumGlyph), imageFile));
                    break;
                case DevExpress.Xpf.Bars.GlyphSize.Large:
                    ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.LargeGlyph), imageFile));
                    break;
                case DevExpress.Xpf.Bars.GlyphSize.Custom:
                    ControlProperties.Add(new ControlProperty(nameof(BarButtonItem.LargeGlyph), imageFile));
                    break;
            }
            // The ItemClick handler name is added last, after the glyph entry.
            ControlEvents.Add(new ControlEvent(nameof(BarButtonItem.ItemClick), itemClickHandler));
        }
    }
}
