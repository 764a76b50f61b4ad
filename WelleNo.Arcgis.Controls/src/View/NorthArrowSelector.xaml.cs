using System;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using WelleNo.Arcgis.Controls.ViewModel;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// NorthArrowSelector.xaml 的交互逻辑
    /// </summary>
    public partial class NorthArrowSelector : IDisposable
    {
        /// <summary>
        /// Stays -1 unless an element named "NorthArrows" plus a loaded item's ID minus one is found
        /// on the layout. Otherwise it holds the style index of the first match.
        /// </summary>
        public int initialId = -1;
        /// <summary>
        /// True when a north arrow is on the layout at open but matches no item of the loaded style.
        /// </summary>
        public bool unmatchedArrow;
        internal NorthArrowSelectorViewModel ViewModel { get; }
        private readonly AxPageLayoutControl pLayoutControl;
        public NorthArrowSelector(AxPageLayoutControl axPageLayout)
        {
            this.InitializeComponent();
            this.ViewModel = new NorthArrowSelectorViewModel(this, axPageLayout, esriSymbologyStyleClass.esriStyleClassNorthArrows);
            this.DataContext = this.ViewModel;
            pLayoutControl = axPageLayout;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ISymbologyStyleClass pSSC = ViewModel.model.AxSymbologyControl.GetStyleClass(ViewModel.model.AxSymbologyControl.StyleClass);
                pSSC.SelectItem(0);
                // The arrow placed earlier is named "NorthArrows" plus its style item's ID minus one.
                for (int i = 0; i < pSSC.get_ItemCount(Type.Missing); i++)
                {
                    if (pLayoutControl.FindElementByName("NorthArrows" + (pSSC.GetItem(i).ID - 1).ToString()) is IMapSurroundFrame)
                    {
                        pSSC.SelectItem(i);
                        initialId = i;
                        break;
                    }
                }
                if (initialId == -1)
                {
                    IGraphicsContainer container = pLayoutControl.PageLayout as IGraphicsContainer;
                    container.Reset();
                    for (IElement element = container.Next(); element != null && !unmatchedArrow; element = container.Next())
                        unmatchedArrow = element is IMapSurroundFrame && ((element as IElementProperties)?.Name?.StartsWith("NorthArrows") ?? false);
                }
            }
            catch
            {
                this.Close();
            }
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        private bool disposed = false;
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            this.ViewModel.model.Dispose();

            this.symbolLibrary.Dispose();
            this.preview.Dispose();
        }
    }
}
