/*
 * Bounds an inserted image in centimetres; the processor fits it inside this box keeping its
 * aspect ratio, and an ImageMaxSize option can overwrite both values.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class ImageMaxSizeAttribute : Attribute
    {
        public ImageMaxSizeAttribute(float maxWidth, float maxHeight)
        {
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;
        }
        public float MaxWidth { get; internal set; }

        public float MaxHeight { get; internal set; }
    }
}
