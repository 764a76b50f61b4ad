/*
 * Code-behind for a XAML view whose constructor only loads its markup.
 */
using System.Windows;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// Style.xaml 的交互逻辑
    /// </summary>
    public partial class Style
    {
        public Style()
        {
            InitializeComponent();
        }
    }
}
