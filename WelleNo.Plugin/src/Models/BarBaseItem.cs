/*
 * Fluent base for bar-item descriptions. Each method records a property or event as a name and
 * text through SaveProperty or SaveEvent. It returns the item cast to TControlItem, so calls can
 * be chained.
 */
using DevExpress.Xpf.Bars;
using System;
using System.Windows;

namespace WelleNo.Plugin.Models
{
    public abstract class BarBaseItem<TControl, TControlItem, TSubControlItem> : ControlItem<TControl, TControlItem, TSubControlItem>
        where TControl : DependencyObject
        where TControlItem : ControlItem<TControl, TControlItem, TSubControlItem>
        where TSubControlItem : ControlItem
    {
        public TControlItem Content(string value)
        {
            SaveProperty("Content", value);
            // The cast gives null unless the concrete class is TControlItem or derives from it.
            return this as TControlItem;
        }
        public TControlItem LargeGlyph(string value)
        {
            SaveProperty("LargeGlyph", value);
            return this as TControlItem;
        }

        public TControlItem MediumGlyph(string value)
        {
            SaveProperty("MediumGlyph", value);
            return this as TControlItem;
        }

        public TControlItem Glyph(string value)
        {
            SaveProperty("Glyph", value);
            return this as TControlItem;
        }

        public TControlItem GlyphSize(GlyphSize value)
        {
            // The enum is stored by its member name, the form Enum.Parse reads.
            SaveProperty("GlyphSize", Enum.GetName(typeof(GlyphSize), value));
            return this as TControlItem;
        }

        public TControlItem ItemClick<T>() where T : Window
        {
            // The window type's full name becomes the ItemClick handler text.
            SaveEvent("ItemClick", typeof(T).FullName);
            return this as TControlItem;
        }

        public TControlItem ItemClick(string value)
        {
            SaveEvent("ItemClick", value);
            return this as TControlItem;
        }

    }
}
