/*
 * Map toolbar entry that installs the interactive zoom-in tool as the map control's active tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomInMapTool : GisTool<AxMapControl>
    {
        public override string Name => "放大";
        public override string Icon { get; set; } = "\ue12e";

        public ZoomInMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            // Unlike the fixed-step command, this tool stays active and zooms on each later click
            // or drag.
            var tool = new ControlsMapZoomInToolClass();
            tool.OnCreate(control.Object);
            control.CurrentTool = tool;
            return true;
        }

    }
}
