/*
 * A query window that gives its view model a reference to itself and removes layers through the
 * view model when it closes.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataQueryPage.xaml 的交互逻辑
    /// </summary>
    public partial class DataQueryPage : ThemedWindow
    {
        public DataQueryPage(DataQueryViewModel vm)
        {
            InitializeComponent();

            vm.SetWindow(this);
            this.DataContext = vm;

            // Closing the window calls DeleteLayers on whatever DataQueryViewModel is the
            // DataContext at that moment.
            this.Closed += (s, e) =>
            {
                (this.DataContext as DataQueryViewModel).DeleteLayers();
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clears every selected row in the grid.
            GridControl.UnselectAll();
        }
    }
}
