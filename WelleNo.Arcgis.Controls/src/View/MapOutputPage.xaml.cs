/*
 * Hosts a themed window whose data context is a MapOutputViewModel built from the given map
 * control, and checks the resolution text box on every edit. Text outside 1–160 or text that
 * cannot be parsed shows an error and is reset to "80". An empty box sets the view model's
 * Resolution to 0.
 */
using DevExpress.Xpf.Core;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls.ViewModel;
using WelleNo.Plugin;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// MapOutputPage.xaml 的交互逻辑
    /// </summary>
    public partial class MapOutputPage : ThemedWindow
    {
        public MapOutputPage(ESRI.ArcGIS.Controls.AxMapControl mapControl)
        {
            InitializeComponent();
            // The empty-text branch below casts DataContext back to MapOutputViewModel, so it must
            // be set here.
            this.DataContext = new MapOutputViewModel(mapControl);
        }

        private void Resolution_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(Resolution.Text.ToString()))
                {
                    // Convert.ToInt16 throws on non-numeric text such as "abc" or values beyond
                    // ±32767, and both land in the catch; "200" parses but fails the range check.
                    int aaa = Convert.ToInt16(Resolution.Text.ToString());
                    if (aaa<1||aaa>160)
                    {
                        MessageService.ShowError("输入的分辨率超出范围，请重新输入！");
                        // Writing Text raises TextChanged again, but "80" passes the check, so
                        // this happens only once.
                        Resolution.Text = "80";
                    }
                }
                else
                {
                    (this.DataContext as MapOutputViewModel).Resolution = 0;
                }
            }
            catch(Exception ex)
            {
                MessageService.ShowError("输入的分辨率不合法，请重新输入！");
                Resolution.Text = "80";
            }
           
        }
    }
}
