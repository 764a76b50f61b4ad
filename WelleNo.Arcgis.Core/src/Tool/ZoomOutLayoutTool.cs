/*
 * Page-layout toolbar entry that installs the map zoom-out tool on the layout control, so later
 * mouse input zooms the page out.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class ZoomOutLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name => "布局视图缩小工具";
        public override string Icon { get; set; } = "\ue1a4";

        public ZoomOutLayoutTool()
        {

        }
        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            control.CurrentTool = null;
            ICommand command = new ControlsMapZoomOutToolClass();
            command.OnCreate(control.Object);
            // The tool is held as ICommand and cast back to ITool; OnCreate must bind it to the
            // layout control before assignment.
            control.CurrentTool = command as ITool;
            return true;
        }

    }
}
