/*
 * The code-behind only builds the XAML, so its named controls are the whole contract with callers.
 */
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 线符号属性：颜色、宽度（由符号选择器按名称查找编辑控件）
    /// </summary>
    public partial class UcLineSymbolPartial : UserControl
    {
        public UcLineSymbolPartial()
        {
            InitializeComponent();
        }
    }
}
