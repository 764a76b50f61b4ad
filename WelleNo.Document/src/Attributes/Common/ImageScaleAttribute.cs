/*
 * Carries horizontal and vertical scale factors that the Word processor assigns to an inserted
 * image after any sizing.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class ImageScaleAttribute : Attribute
    {
        public ImageScaleAttribute(float scaleX, float scaleY)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
        public float ScaleX { get; }

        public float ScaleY { get; }
    }
}
