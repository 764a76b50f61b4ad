/*
 * Property attribute holding an exact width and height as floats. The values are stored unchecked
 * and can also be set through named arguments.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ImageSizeAttribute : Attribute
    {
        public float Width { get; set; }
        public float Height { get; set; }


        public ImageSizeAttribute(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }
}
