using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using System;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// Clears the feature selection and deletes all graphic elements on the map control.
    /// </summary>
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
            IActiveView mapActiveView = (IActiveView)control.Map;
            ControlsClearSelectionCommandClass clearSelection = new ControlsClearSelectionCommandClass();
            clearSelection.OnCreate(control.Object);
            clearSelection.OnClick();
            (control.ActiveView as IGraphicsContainer).DeleteAllElements();
            control.Refresh();
            control.CurrentTool = null;
            // Throws if the map has no layers, because of get_Layer(0).
            mapActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, control.get_Layer(0), null);
            return true;
        }

        public override string Icon { get; set; } = "\uE107;";
    }
}
