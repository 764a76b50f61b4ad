/*
 * Carries colour settings for a class or property in one of two forms: literal foreground and
 * background strings, or converter types that must implement WPF's IValueConverter. The string
 * constructors leave both converter types null, and the type constructors leave both strings null,
 * so a reader has to check both pairs. AlternatingRow has a public setter and can be given as a
 * named argument with any constructor.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表字体颜色特性
    /// 颜色值格式 HEX RGB A，
    /// 例子：FF44E3A1，A为透明度(A两位为0时表示透明色)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FontColorAttribute : Attribute
    {
        public string Foreground { get; internal set; }

        public string Background { get; internal set; }

        /// <summary>
        /// For example, [FontColor("FF000000", AlternatingRow = true)] sets the foreground and this
        /// flag together.
        /// </summary>
        public bool AlternatingRow { get; set; }

        /// <summary>
        /// 背景色颜色转换器
        /// </summary>
        public Type BackgroundConverter { get; }

        /// <summary>
        /// 前景色颜色转换器
        /// </summary>
        public Type ForegroundConverter { get; }


        public FontColorAttribute(string foreground)
        {
            Foreground = foreground;
        }

        public FontColorAttribute(string foreground, string background)
        {
            Foreground = foreground;
            Background = background;
        }

        public FontColorAttribute(Type backgroundConverter)
        {
            // A null type skips the check and is stored as null. Any other type must be assignable
            // to IValueConverter, or an ArgumentException naming both types is thrown.
            if (backgroundConverter != null && !typeof(System.Windows.Data.IValueConverter).IsAssignableFrom(backgroundConverter))
            {
                throw new ArgumentException(string.Format("类型{0}未实现{1}接口", backgroundConverter, typeof(System.Windows.Data.IValueConverter)));
            }
            BackgroundConverter = backgroundConverter;
        }

        public FontColorAttribute(Type backgroundConverter, Type foregroundConverter)
        {
            if (backgroundConverter != null && !typeof(System.Windows.Data.IValueConverter).IsAssignableFrom(backgroundConverter))
            {
                throw new ArgumentException(string.Format("类型{0}未实现{1}接口", backgroundConverter, typeof(System.Windows.Data.IValueConverter)));
            }

            // Each converter is checked on its own, so (null, typeof(SomeConverter)) sets only a
            // foreground converter.
            if (foregroundConverter != null && !typeof(System.Windows.Data.IValueConverter).IsAssignableFrom(foregroundConverter))
            {
                throw new ArgumentException(string.Format("类型{0}未实现{1}接口", foregroundConverter, typeof(System.Windows.Data.IValueConverter)));
            }
            BackgroundConverter = backgroundConverter;
            ForegroundConverter = foregroundConverter;
        }
    }
}
