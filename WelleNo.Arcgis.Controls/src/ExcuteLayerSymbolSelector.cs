/*
 * Connects a TOC control's double-click to a symbol picker dialog and writes the chosen symbol
 * back to the map. Setting stores the map and TOC controls in static fields and subscribes the
 * handler. The handler reads those fields rather than its sender, so Setting must run before any
 * double-click is handled. On a left double-click over a legend class, it hit-tests the item and
 * opens LayerSymbolSelector modally. If the dialog leaves a symbol, that symbol is assigned to the
 * legend class and both controls are refreshed. RecallLayerSymbolSelectorEvent only detaches the
 * handler.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls.ViewModel;
using System;

namespace WelleNo.Arcgis.Controls
{
    /// <summary>
    /// 执行符号选择器
    /// </summary>
    public static class ExcuteLayerSymbolSelector
    {
        /// <summary>
        /// 设置<see cref="ESRI.ArcGIS.Controls.AxTOCControl"/>窗口
        /// </summary>
        /// <param name="axMapControl"></param>
        /// <param name="axTOCControl"></param>
        public static void Setting(AxMapControl axMapControl, AxTOCControl axTOCControl)
        {
            TocControl = axTOCControl;
            // Removing before adding keeps exactly one subscription when Setting is called
            // repeatedly, because removing a handler that is not attached does nothing.
            axTOCControl.OnDoubleClick -= TocControl_OnDoubleClick;
            axTOCControl.OnDoubleClick += TocControl_OnDoubleClick;
            MapControl = axMapControl;
        }

        /// <summary>
        /// 重刷新符号时使用
        /// </summary>
        /// <param name="axTOCControl"></param>
        public static void RecallLayerSymbolSelectorEvent(AxTOCControl axTOCControl)
        {
            // Only detaches the handler; the static fields keep pointing at the controls last
            // passed to Setting.
            axTOCControl.OnDoubleClick -= TocControl_OnDoubleClick;
        }

        /// <summary>
        /// These start as new, unsited controls until Setting replaces them, so the hit test runs
        /// against whichever TOC control Setting last received.
        /// </summary>
        static ESRI.ArcGIS.Controls.AxTOCControl TocControl = new ESRI.ArcGIS.Controls.AxTOCControl();
        static ESRI.ArcGIS.Controls.AxMapControl MapControl = new ESRI.ArcGIS.Controls.AxMapControl();

        /// <summary>
        /// 符号项改变时，接收触发事
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TocControl_OnDoubleClick(object sender, ESRI.ArcGIS.Controls.ITOCControlEvents_OnDoubleClickEvent e)
        {
            esriTOCControlItem itemType = esriTOCControlItem.esriTOCControlItemNone;
            ESRI.ArcGIS.Carto.IBasicMap basicMap = null;
            ESRI.ArcGIS.Carto.ILayer layer = null;
            object unk = null;
            object data = null;
            // HitTest fills the ref arguments; for a legend class item, unk holds the owning
            // legend group and data holds the class index within it.
            TocControl.HitTest(e.x, e.y, ref itemType, ref basicMap, ref layer, ref unk, ref data);

            // Button 1 is the left mouse button; double-clicks on layers, maps or headings fall
            // through and do nothing.
            if (e.button == 1 && itemType == esriTOCControlItem.esriTOCControlItemLegendClass)
            {
                //获取符号图例
                ESRI.ArcGIS.Carto.ILegendClass pLegendClassTemp = (unk as ESRI.ArcGIS.Carto.ILegendGroup).get_Class(Convert.ToInt32(data));
                LayerSymbolSelector view = new LayerSymbolSelector(MapControl, TocControl, layer, pLegendClassTemp);
                (view as System.Windows.Window).ShowDialog();
                // The window's constructor seeds pSymbol with this legend class's existing symbol,
                // and whatever pSymbol holds after the dialog closes is written back.
                if (view.pSymbol != null)
                {
                    MapControl.ActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGeography, null, null);

                    // The symbol is assigned to the legend class from the hit test, then the map
                    // is fully refreshed and the TOC updated so its legend swatch is redrawn.
                    pLegendClassTemp.Symbol = view.pSymbol;
                    MapControl.ActiveView.Refresh();
                    TocControl.Update();
                    TocControl.ActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGeography, null, null);
                }
            }
        }
    }
}
