/*
 * Map toolbar entry that installs the interactive zoom-out tool as the map control's active tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomOutMapTool : GisTool<AxMapControl>
    {
        public override string Name => "缩小";
        public override string Icon { get; set; } = "\ue1a4";

        public ZoomOutMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            // Unlike the fixed-step command, this tool stays active and zooms out on each later
            // click or drag.
            var tool = new ControlsMapZoomOutToolClass();
            tool.OnCreate(control.Object);
            control.CurrentTool = tool;
            return true;
        }
    }
}
