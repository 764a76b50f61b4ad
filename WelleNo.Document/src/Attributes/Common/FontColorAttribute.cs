/*
 * Carries foreground and background colour strings for a property's inserted text. The Word
 * processor parses each non-empty string and applies it as an opaque colour.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class FontColorAttribute : Attribute
    {
        public FontColorAttribute(string foreground, string background)
        {
            Foreground = foreground;
            Background = background;
        }
        public FontColorAttribute(string foreground)
        {
            Foreground = foreground;
        }
        public FontColorAttribute()
        {
        }

        public Type ForegroundConverter { get; }

        /// <summary>
        /// Null or empty leaves the text colour unchanged; the processor may replace this value
        /// with a converter's string result.
        /// </summary>
        public string Foreground { get; set; }

        public Type BackgroundConverter { get; }

        public string Background { get; set; }
    }
}
