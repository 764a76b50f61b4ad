/*
 * Code-behind for a scale-text settings window. The constructor builds a ScaleTextViewModel over
 * the page layout control for the scale-text style class, makes it the DataContext and hands it
 * the map's units. On load, the style class selects its first item. If the layout has an element
 * named "ScaleText" that is a map surround frame, its scale text is wrapped in a gallery item,
 * inserted at index 0 and selected, and its page units and attributes are read into the view
 * model. Closing the window runs Dispose.
 */
using System;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using WelleNo.Arcgis.Controls.ViewModel;
using ServerStyleGalleryItemClass=ESRI.ArcGIS.Display.ServerStyleGalleryItemClass;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// ScaleTextSetting.xaml 的交互逻辑
    /// </summary>
    public partial class ScaleTextSetting : IDisposable
    {
        private readonly AxPageLayoutControl pLayoutControl;
        /// <summary>
        /// Guards Dispose so the view model and the two controls are disposed at most once, even if
        /// Dispose is also called after the window closes.
        /// </summary>
        private bool disposed = false;


        public ScaleTextSetting(AxPageLayoutControl axPageLayoutControl,AxMapControl mapControl)
        {
            InitializeComponent();
            ViewModel = new ScaleTextViewModel(this, axPageLayoutControl, esriSymbologyStyleClass.esriStyleClassScaleTexts);
            DataContext = ViewModel;
            ViewModel.mapunits = mapControl.MapUnits;
            pLayoutControl = axPageLayoutControl;
        }



        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var pStywinStyleClass = ViewModel.model.AxSymbologyControl.GetStyleClass(ViewModel.model.AxSymbologyControl.StyleClass);
                pStywinStyleClass.SelectItem(0);

                if(pLayoutControl.FindElementByName("ScaleText") is IMapSurroundFrame mapSurroundFrame)
                {
                    var scaletext = mapSurroundFrame.MapSurround as IScaleText;
                    IStyleGalleryItem styleGalleryItem = new ServerStyleGalleryItemClass();
                    styleGalleryItem.Name = "当前符号";
                    styleGalleryItem.Item = scaletext;
                    // Inserting at index 0 moves the library entries down, so the next
                    // SelectItem(0) picks the layout's current scale text instead of the first
                    // library symbol.
                    pStywinStyleClass.AddItem(styleGalleryItem, 0);
                    pStywinStyleClass.SelectItem(0);
                    ViewModel.layoutUnits = scaletext.PageUnits;
                    ViewModel.ReadScaleTextAttribute(scaletext, ViewModel);
                }
            }
            catch
            {
                // Any failure while reading the style class or the layout element closes the
                // window instead of leaving it half filled.
                Close();
            }
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        internal ScaleTextViewModel ViewModel { get; }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;

            ViewModel.Dispose();
            symbolLibrary.Dispose();
            preview.Dispose();
        }
    }
}
