/*
 * A dialog window for choosing a symbol from a symbology control. The internal constructor derives
 * the style class (marker, line or fill) from the feature layer's geometry and seeds pSymbol from
 * the legend class. The public constructor takes the symbol and style class directly. When the
 * window loads, it sets the symbology control to that style class, inserts the current symbol as
 * the first gallery item and selects it. Layers without a supported geometry close the window as
 * soon as it loads. Closing the window disposes it, and callers read pSymbol afterwards.
 */
using DevExpress.Xpf.Core;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls.ViewModel;
using System;

namespace WelleNo.Arcgis.Controls
{
    /// <summary>
    /// LayerSymbolSelector.xaml 的交互逻辑
    /// </summary>
    public partial class LayerSymbolSelector : DXWindow, IDisposable
    {
        /// <summary>
        /// Readonly and assigned only in constructors; on the unsupported-geometry path it keeps
        /// the enum's default value and is never used, because the window closes at load.
        /// </summary>
        private readonly ESRI.ArcGIS.Controls.esriSymbologyStyleClass StyleClass;
        private bool closeOnLoad = false;
        internal AxMapControl MapControl;
        internal ILegendClass pLegendClass;
        internal LayerSymbolSelector(ESRI.ArcGIS.Controls.AxMapControl mapControl, AxTOCControl tOCControl, ESRI.ArcGIS.Carto.ILayer tempLayer, ESRI.ArcGIS.Carto.ILegendClass tempLegendClass)
        {
            // The null-conditional chain yields null for a layer that is not a feature layer or
            // has no feature class, and that null goes to the default branch. MultiPatch shares
            // fill symbols with polygons.
            switch ((tempLayer as IFeatureLayer)?.FeatureClass?.ShapeType)
            {
                case esriGeometryType.esriGeometryPoint:
                    StyleClass = esriSymbologyStyleClass.esriStyleClassMarkerSymbols;
                    break;
                case esriGeometryType.esriGeometryPolyline:
                    StyleClass = esriSymbologyStyleClass.esriStyleClassLineSymbols;
                    break;
                case esriGeometryType.esriGeometryPolygon:
                case esriGeometryType.esriGeometryMultiPatch:
                    StyleClass = esriSymbologyStyleClass.esriStyleClassFillSymbols;
                    break;
                default:
                    // A window cannot be closed before it is shown, so closing is deferred to the
                    // Loaded handler.
                    closeOnLoad = true;
                    break;
            }
            // The legend class must not be null here; reading Symbol from null throws
            // NullReferenceException.
            pSymbol = tempLegendClass.Symbol;
            pLegendClass = tempLegendClass;

            InitializeComponent();
            MapControl = mapControl;
            TocControl = tOCControl;
            // The view model is built after InitializeComponent, so named XAML elements such as
            // symbolLibrary and preview already exist when it receives the window.
            this.ViewModel = new LayerSymbolSelectorViewModel(this, StyleClass);
            this.DataContext = this.ViewModel;
        }
        internal AxTOCControl TocControl = null;
        public ISymbol pSymbol = null;
        /// <summary>
        /// 预览符号图
        /// </summary>
        public System.Drawing.Image previewImage = null;

        /// <summary>
        /// closeOnLoad stays false on this path, so the window always loads its gallery. The symbol
        /// is stored before InitializeComponent, ahead of the Loaded handler that reads it.
        /// </summary>
        public LayerSymbolSelector(ISymbol symbol, ESRI.ArcGIS.Controls.esriSymbologyStyleClass styleClass)
        {
            this.pSymbol = symbol;
            InitializeComponent();
            StyleClass = styleClass;
            this.ViewModel = new LayerSymbolSelectorViewModel(this, StyleClass);
            this.DataContext = this.ViewModel;
        }

        internal LayerSymbolSelectorViewModel ViewModel { get; }

        /// <summary>
        /// 窗口加载时，对符号库的初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DXWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (closeOnLoad)
            {
                this.Close();
                return;
            }
            // The style class must be set on the control before GetStyleClass, so that the gallery
            // fetched and later edited is the one being shown.
            ViewModel.model.AxSymbologyControl.StyleClass = StyleClass;
            ISymbologyStyleClass pSimpleStyleClass = ViewModel.model.AxSymbologyControl.GetStyleClass(ViewModel.model.AxSymbologyControl.StyleClass);

            //添加当前符号
            if (pSymbol != null)
            {
                IStyleGalleryItem pSymbolStyleGalleryItem = new ServerStyleGalleryItem();
                pSymbolStyleGalleryItem.Name = "当前符号";

                try
                {
                    // Each as-cast yields null when the symbol is not of the kind the style class
                    // expects, leaving Item null. Any exception from the assignment is swallowed,
                    // and the item is still added below.
                    switch (StyleClass)
                    {
                        case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                            //将ISymbol转换为IMarkerSymbol
                            IMarkerSymbol pSymbolMarker = pSymbol as IMarkerSymbol;

                            pSymbolStyleGalleryItem.Item = pSymbolMarker;
                            break;
                        case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                            //将ISymbol转换为ILineSymbol
                            ILineSymbol pSymbolLine = pSymbol as ILineSymbol;

                            pSymbolStyleGalleryItem.Item = pSymbolLine;
                            break;
                        case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                            IFillSymbol pSymbolFill = pSymbol as IFillSymbol;

                            pSymbolStyleGalleryItem.Item = pSymbolFill;
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                }
                // Inserting at position 0 puts the current symbol first, so SelectItem(0) selects
                // it. When pSymbol is null, nothing is inserted and the first library entry is
                // selected instead.
                pSimpleStyleClass.AddItem(pSymbolStyleGalleryItem, 0);
            }
            pSimpleStyleClass.SelectItem(0);
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // Closing the window is what releases the view model and controls, so the window
            // cannot be shown again after it closes.
            this.Dispose();
        }

        bool disposed = false;
        public void Dispose()
        {
            // The flag makes Dispose idempotent, so a call from Closed and another from the caller
            // release resources only once.
            if (disposed) return;
            disposed = true;
            // The view model's menu-initialised flag is cleared before the view model itself is
            // disposed.
            this.ViewModel.contextMenuMoreSymbolInitiated = false;
            this.ViewModel.Dispose();
            symbolLibrary.Dispose();
            preview.Dispose();
        }
    }
}
