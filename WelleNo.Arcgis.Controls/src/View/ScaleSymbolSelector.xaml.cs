using System;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using System.Reflection;
using ESRI.ArcGIS.Geometry;
using DevExpress.Xpf.Core;
using WelleNo.Arcgis.Controls.ViewModel;
using WelleNo.Arcgis.Controls.Model;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// ScaleSymbolSelector.xaml 的交互逻辑
    /// </summary>
    public partial class ScaleSymbolSelector : IDisposable
    {
        /// <summary>
        /// Stays -1 unless an element named "ScaleBar" plus a loaded item's ID minus one is found on
        /// the layout. Otherwise it holds the style index of the first match.
        /// </summary>
        public int initialId = -1;
        internal ScaleSymbolSelectorViewModel ViewModel { get; }
        private readonly AxPageLayoutControl pLayoutControl;
        public ScaleSymbolSelector(AxPageLayoutControl axPageLayout)
        {
            this.InitializeComponent();
            this.ViewModel = new ScaleSymbolSelectorViewModel(this, axPageLayout, ESRI.ArcGIS.Controls.esriSymbologyStyleClass.esriStyleClassScaleBars);
            this.DataContext = this.ViewModel;
            pLayoutControl = axPageLayout;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ISymbologyStyleClass pSSC = ViewModel.model.AxSymbologyControl.GetStyleClass(ViewModel.model.AxSymbologyControl.StyleClass);
                // Item 0 is selected as the default before the search, in case no named scale bar
                // exists.
                pSSC.SelectItem(0);

                //获取比例尺类型
                for (int i = 0; i < pSSC.get_ItemCount(Type.Missing); i++)
                {
                    // Layout scale bars are looked up by the name "ScaleBar" plus a style ID minus one.
                    // The first one found decides both the selected style and the attributes read.
                    IMapSurroundFrame pMapSF = pLayoutControl.FindElementByName("ScaleBar" + (pSSC.GetItem(i).ID - 1).ToString()) as IMapSurroundFrame;
                    if (pMapSF != null)
                    {
                        IScaleBar pSymbol = pMapSF.MapSurround as IScaleBar;
                        pSSC.SelectItem(i);
                        initialId = i;
                        ViewModel.ReadScaleBarAttribute(ref pSymbol, ViewModel);
                        break;
                    }
                }

            }
            catch
            {
                // Any failure while the style or layout is being read closes the window instead of
                // leaving it half set up.
                this.Close();
            }
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        private bool disposed = false;
        /// <summary>
        /// The flag makes Dispose safe to call twice, since Closed calls it and callers may too.
        /// The view model and both hosted controls are released only once.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            this.ViewModel.Dispose();

            this.symbolLibrary.Dispose();
            this.preview.Dispose();
        }
    }
}
