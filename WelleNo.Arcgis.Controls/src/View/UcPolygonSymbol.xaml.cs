/*
 * Only InitializeComponent runs here, and the control names in XAML are what callers rely on.
 */
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 面符号属性：填充颜色、边线颜色、边线宽度（由符号选择器按名称查找编辑控件）
    /// </summary>
    public partial class UcPolygonSymbol : UserControl
    {
        public UcPolygonSymbol()
        {
            InitializeComponent();
        }
    }
}
