/*
 * Gives a fixed image width and height in centimetres; the processor uses it only when no maximum
 * size applies, and an ImageSize option can overwrite it.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class ImageSizeAttribute : Attribute
    {
        public ImageSizeAttribute(float width, float height)
        {
            Width = width;
            Height = height;
        }
        public float Width { get; internal set; }

        public float Height { get; internal set; }
    }
}
