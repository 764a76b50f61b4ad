/*
 * Holds no logic, so renaming a control in its XAML changes what callers find by name.
 */
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 点符号属性：颜色、角度、大小（由符号选择器按名称查找编辑控件）
    /// </summary>
    public partial class UcPointSymbolPartial : UserControl
    {
        public UcPointSymbolPartial()
        {
            InitializeComponent();
        }
    }
}
