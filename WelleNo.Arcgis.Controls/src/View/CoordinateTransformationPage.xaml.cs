/*
 * A window whose view model receives both this window and the map control, so the transformation
 * logic can use the map and the window alike.
 */
using ESRI.ArcGIS.Controls;
using WelleNo.Arcgis.Controls.ViewModel;
using System.Windows;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 坐标转换窗口，转换地图中的图层或所选文件
    /// </summary>
    public partial class CoordinateTransformationPage : Window
    {
        public CoordinateTransformationPage(AxMapControl mapControl)
        {
            InitializeComponent();
            this.DataContext = new CoordinateTransformationViewModel(this, mapControl);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here does nothing else.
            this.Close();
        }
    }
}
