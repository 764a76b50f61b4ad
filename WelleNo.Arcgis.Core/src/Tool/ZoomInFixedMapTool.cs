/*
 * Map toolbar entry that zooms in by a fixed step in one click, using a command rather than an
 * interactive tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomInFixedMapTool : GisTool<AxMapControl>
    {
        public override string Name => "逐级放大";
        public override string Icon { get; set; } = "\ue1d8";

        public ZoomInFixedMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // CurrentTool is cleared, so no tool is active after the zoom; OnCreate must bind the
            // command before OnClick runs it.
            control.CurrentTool = null;
            ControlsMapZoomInFixedCommandClass command = new ControlsMapZoomInFixedCommandClass();
            command.OnCreate(control.Object);
            command.OnClick();
            return true;
        }

    }
}
