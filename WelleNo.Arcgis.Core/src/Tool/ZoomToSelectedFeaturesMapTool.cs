/*
 * Map toolbar entry that zooms the map to the extent of the selected features with a one-shot
 * command.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomToSelectedFeaturesMapTool : GisTool<AxMapControl>
    {
        public override string Name => "缩放至所选项";
        public override string Icon { get; set; } = "\uf6fa";

        public ZoomToSelectedFeaturesMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            // Returns true whether or not anything is selected.
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // Clearing CurrentTool leaves no active tool after the zoom; OnCreate binds the
            // command to the map before OnClick runs it.
            control.CurrentTool = null;
            ControlsZoomToSelectedCommandClass zoomToCommand = new ControlsZoomToSelectedCommandClass();
            zoomToCommand.OnCreate(control.Object);
            zoomToCommand.OnClick();
            return true;
        }

    }
}
