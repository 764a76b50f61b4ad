/*
 * Property attribute holding a maximum width and height as floats. Both can also be set through
 * named arguments and are not range-checked.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 图片最大长宽特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ImageMaxSizeAttribute : Attribute
    {
        public float MaxWidth { get; set; }
        public float MaxHeight { get; set; }

        public ImageMaxSizeAttribute(float width, float height)
        {
            MaxWidth = width;
            MaxHeight = height;
        }
    }
}
