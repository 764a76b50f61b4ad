/*
 * Map toolbar entry that returns to the previous extent by running a one-shot command, not by
 * installing an interactive tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class LastExtentBackMapTool : GisTool<AxMapControl>
    {
        public override string Name => "上一视图";
        public override string Icon { get; set; } = "\ue0a6";

        public LastExtentBackMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            ControlsMapZoomToLastExtentBackCommandClass command = new ControlsMapZoomToLastExtentBackCommandClass();
            // OnCreate binds the command to the control's map object and must precede OnClick; the
            // cleared CurrentTool leaves no active tool afterwards.
            command.OnCreate(control.Object);
            command.OnClick();
            return true;
        }
    }
}
