/*
 * A map control tool that clears the feature selection with the ArcGIS clear-selection command,
 * deletes every graphic element in the active view, refreshes the control and leaves it with no
 * current tool. It can always run.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using System;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ClearSelectMapTool : GisTool<AxMapControl>
    {
        public override string Name
        {
            get
            {
                return "清除选择";
            }
        }

        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // The map is also taken as an IActiveView so that its selection draw phase can be
            // refreshed once the other steps are done.
            IActiveView mapActiveView = (IActiveView)control.Map;
            ControlsClearSelectionCommandClass clearSelection = new ControlsClearSelectionCommandClass();
            clearSelection.OnCreate(control.Object);
            clearSelection.OnClick();
            (control.ActiveView as IGraphicsContainer).DeleteAllElements();
            control.Refresh();
            control.CurrentTool = null;
            // Refreshes the selection of the first layer, or the whole view when the map has no layers.
            mapActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, control.LayerCount > 0 ? control.get_Layer(0) : null, null);
            return true;
        }

        public override string Icon { get; set; } = "\uE107;";
    }
}
