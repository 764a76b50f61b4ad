/*
 * Lets the user type X/Y coordinates and centres the map there with a single marker. The X and Y
 * dependency properties mirror into the text boxes with six decimals. Setting MapControl seeds X
 * and Y with the centre of the map's current extent. The button parses both boxes, updates X and
 * Y, recentres the map, replaces all graphics with one marker and raises PointLocationChanged.
 */
using DevExpress.Xpf.Core;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using WelleNo.Plugin;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// PointLocationPage.xaml 的交互逻辑
    /// </summary>
    public partial class PointLocationPage : ThemedWindow
    {
        /// <summary>
        /// MapControl already defaults to null, so no change callback runs; X and Y stay 0 and the
        /// button reports an error until MapControl is set.
        /// </summary>
        public PointLocationPage() : this(null)
        {
        }
        public PointLocationPage(ESRI.ArcGIS.Controls.AxMapControl mapControl)
        {
            InitializeComponent();
            // Assigned after InitializeComponent because the change callback writes into XTextbox
            // and YTextbox.
            this.MapControl = mapControl;
        }

        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(PointLocationPage), new PropertyMetadata(0.0, (s, e) =>
            {
                PointLocationPage pop = (PointLocationPage)s;
                // Runs only when the value actually changes; "F6" gives fixed-point text, e.g.
                // 120.5 becomes "120.500000".
                pop.XTextbox.Text = ((double)e.NewValue).ToString("F6");
            }));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public static readonly DependencyProperty YProperty =
           DependencyProperty.Register("Y", typeof(double), typeof(PointLocationPage), new PropertyMetadata(0.0, (s, e) =>
           {
               PointLocationPage pop = (PointLocationPage)s;
               pop.YTextbox.Text = ((double)e.NewValue).ToString("F6");
           }));

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public static readonly DependencyProperty MapControlProperty =
          DependencyProperty.Register("MapControl", typeof(ESRI.ArcGIS.Controls.AxMapControl), typeof(PointLocationPage), new PropertyMetadata(null, (s, e) =>
          {
              PointLocationPage pop = (PointLocationPage)s;
              if (e.NewValue is ESRI.ArcGIS.Controls.AxMapControl mapControl)
              {
                  // Midpoint of the current extent, e.g. XMin 100 and XMax 300 give X = 200.
                  pop.X = (mapControl.Extent.XMax + mapControl.Extent.XMin) / 2;
                  pop.Y = (mapControl.Extent.YMax + mapControl.Extent.YMin) / 2;
              }
              else
              {
                  pop.X = pop.Y = 0;
              }
          }));

        public ESRI.ArcGIS.Controls.AxMapControl MapControl
        {
            get { return (ESRI.ArcGIS.Controls.AxMapControl)GetValue(MapControlProperty); }
            set { SetValue(MapControlProperty, value); }
        }

        public event EventHandler PointLocationChanged;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (MapControl == null)
            {
                MessageService.ShowError("请先设置PointLocationPage.MapControl属性");
                return;
            }
            double x, y;
            // Both boxes must parse; if either fails, nothing changes and no message is shown.
            if (double.TryParse(XTextbox.Text, out x) && double.TryParse(YTextbox.Text, out y))
            {
                // If the parsed value differs from the current one, the change callback rewrites
                // the box in six-decimal form.
                this.X = x;
                this.Y = y;

                PointClass pointCls = new PointClass();
                pointCls.PutCoords(x, y);
                MapControl.CenterAt(pointCls);

                MapControl.ActiveView.PartialRefresh((esriViewDrawPhase.esriViewGraphics), null, null);

                IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)MapControl.ActiveView;
                // Clears every element in the view's graphics container, not only an earlier
                // marker, so just one marker remains.
                pGraphicsContainer.DeleteAllElements();

                IGeometry pGeometry = pointCls;
                IElement pElement = new MarkerElementClass() as IElement;
                // The element is inserted first and given its point geometry next; the following
                // refresh draws it.
                pGraphicsContainer.AddElement(pElement, 0);
                pElement.Geometry = pGeometry;
                MapControl.ActiveView.PartialRefresh((esriViewDrawPhase.esriViewGraphics), null, null);
                // Raised only after a successful parse and redraw; handlers can read X and Y from
                // the sender.
                this.PointLocationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
