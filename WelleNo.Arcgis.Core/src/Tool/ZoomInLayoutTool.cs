/*
 * Page-layout toolbar entry that installs the map zoom-in tool on the layout control, so later
 * mouse input zooms the page in.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomInLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name => "布局视图放大工具";
        public override string Icon { get; set; } = "\ue12e";

        public ZoomInLayoutTool()
        {

        }
        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            control.CurrentTool = null;
            ICommand command = new ControlsMapZoomInToolClass();
            command.OnCreate(control.Object);
            // The tool is held as ICommand and cast back to ITool; OnCreate must bind it to the
            // layout control before assignment.
            control.CurrentTool = command as ITool;
            return true;
        }

    }
}
