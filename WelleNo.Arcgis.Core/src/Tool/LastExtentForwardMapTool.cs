/*
 * Map toolbar entry that moves forward to the next extent in the history by running a one-shot
 * command, not an interactive tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class LastExtentForwardMapTool : GisTool<AxMapControl>
    {
        public override string Name => "下一视图";
        public override string Icon { get; set; } = "\ue0ab";

        public LastExtentForwardMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            ControlsMapZoomToLastExtentForwardCommandClass command = new ControlsMapZoomToLastExtentForwardCommandClass();
            // OnCreate binds the command to the control's map object and must precede OnClick; the
            // cleared CurrentTool leaves no active tool afterwards.
            command.OnCreate(control.Object);
            command.OnClick();
            return true;
        }
    }
}
