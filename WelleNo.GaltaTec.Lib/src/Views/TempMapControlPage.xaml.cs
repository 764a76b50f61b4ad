/*
 * Wraps an ArcGIS map control in a WPF user control by placing it in mapHost and finishing its
 * ISupportInitialize cycle before setting any property. Dispose releases the map control first and
 * then its host.
 */
using ESRI.ArcGIS.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    public sealed partial class TempMapControlPage : System.Windows.Controls.UserControl, System.IDisposable
    {
        public AxMapControl MapControl { get; private set; }

        public TempMapControlPage()
        {
            this.InitializeComponent();
            this.MapControl = new AxMapControl();
            this.mapHost.Child = this.MapControl;
            ((System.ComponentModel.ISupportInitialize)this.MapControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.MapControl).EndInit();
            this.MapControl.ShowScrollbars = false;
        }

        public void Dispose()
        {
            this.MapControl.Dispose();
            this.mapHost.Dispose();
        }
    }
}
