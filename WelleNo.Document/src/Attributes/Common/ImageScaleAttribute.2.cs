/*
 * Holds separate horizontal and vertical scale factors for an image property.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 图片缩放特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ImageScaleAttribute : Attribute
    {
        public float ScaleX { get; }
        public float ScaleY { get; }

        /// <summary>
        /// 等比缩放
        /// </summary>
        /// <param name="scale">缩放比例</param>
        public ImageScaleAttribute(float scale)
        {
            // One value fills both axes, so a scale of 0.5 gives ScaleX = ScaleY = 0.5.
            ScaleX = ScaleY = scale;
        }

        /// <summary>
        /// 宽高自定义比例
        /// </summary>
        /// <param name="scaleX">水平缩放比例</param>
        /// <param name="scaleY">垂直缩放比例</param>
        public ImageScaleAttribute(float scaleX, float scaleY)
        {
            // Factors are stored as given, and nothing rejects zero or negative values.
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
    }
}
