/*
 * Page-layout toolbar entry that installs the map pan tool as the layout control's active tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class PanLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name => "布局移动工具";
        public override string Icon { get; set; } = "\uf271";

        public PanLayoutTool()
        {

        }
        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            control.CurrentTool = null;
            ICommand command = new ControlsMapPanToolClass();
            command.OnCreate(control.Object);
            // The tool is held as ICommand, so it is cast back to ITool for CurrentTool; OnCreate
            // must run first to bind it to the layout control.
            control.CurrentTool = command as ITool;
            return true;
        }
    }
}
