/*
 * A polygon element keeps an opacity percentage and reapplies it to the fill color whenever the
 * opacity or the symbol changes. Because of this, assigning either property in any order leaves
 * the color matching the current opacity.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace WelleNo.Arcgis.Core.Geometry
{
    /// <summary>
    /// 带不透明度的面元素：Opacity为不透明度百分比（0-100），作用于填充符号的颜色
    /// </summary>
    public class PolygonElement : PolygonElementClass
    {
        private int opacity = 100;

        /// <summary>
        /// 不透明度（百分比）
        /// </summary>
        public int Opacity
        {
            get { return opacity; }
            set { opacity = value; ApplyOpacity(); }
        }

        /// <summary>
        /// 填充符号
        /// </summary>
        public new IFillSymbol Symbol
        {
            get { return base.Symbol; }
            // The new Symbol hides the base property, so this reapply only runs when the element
            // is used through the PolygonElement type.
            set { base.Symbol = value; ApplyOpacity(); }
        }

        private void ApplyOpacity()
        {
            IFillSymbol symbol = base.Symbol;
            // With no symbol or color there is nothing to apply; the percentage is kept for the
            // next symbol assignment.
            if (symbol == null || symbol.Color == null)
                return;
            // 符号保存的是颜色的副本，修改透明度后需重新赋给符号
            IColor color = symbol.Color;
            // ArcObjects' Transparency runs from 0 (clear) to 255 (opaque). Opacity 100 gives 255,
            // and 50 gives 50 × 255 / 100 = 127 after integer division.
            color.Transparency = (byte)(opacity * 255 / 100);
            symbol.Color = color;
            // The symbol is set back on the element in the same way the color is set back on the
            // symbol.
            base.Symbol = symbol;
        }
    }
}
