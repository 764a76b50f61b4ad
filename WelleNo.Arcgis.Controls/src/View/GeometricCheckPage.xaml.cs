/*
 * The window binds to a new GeometricCheckViewModel that it creates, and it holds no logic of its
 * own.
 */
using WelleNo.Arcgis.Controls.ViewModel;
using System.Windows;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 几何检查窗口
    /// </summary>
    public partial class GeometricCheckPage : Window
    {
        public GeometricCheckPage()
        {
            InitializeComponent();
            this.DataContext = new GeometricCheckViewModel();
        }
    }
}
