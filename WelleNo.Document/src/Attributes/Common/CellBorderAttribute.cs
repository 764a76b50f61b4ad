/*
 * Holds one border colour for a class or a property.
 */
using System;
using System.Drawing;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 单元格边框
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CellBorderAttribute : Attribute
    {
        /// <summary>
        /// 输出Excel时单元格的边框颜色，默认绘制黑色边框
        /// </summary>
        public Color BorderColor { get; }

        /// <summary>
        /// Chains to (0, 0, 0), which gives black.
        /// </summary>
        public CellBorderAttribute() : this(0, 0, 0)
        { }

        public CellBorderAttribute(byte r, byte g, byte b)
        {
            // FromArgb with three components sets alpha to 255, so the stored colour is always
            // fully opaque.
            BorderColor = Color.FromArgb(r, g, b);
        }
    }
}
