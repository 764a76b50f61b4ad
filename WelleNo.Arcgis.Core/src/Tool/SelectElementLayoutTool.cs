/*
 * Page-layout toolbar entry that installs the generic select tool, so the user can pick elements
 * on the layout.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class SelectElementLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name => "选择要素";
        public override string Icon { get; set; } = "\ue8b0";

        public SelectElementLayoutTool()
        {

        }
        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            control.CurrentTool = null;
            ICommand command = new ControlsSelectToolClass();
            command.OnCreate(control.Object);
            // The command is cast to ITool after OnCreate binds it to the layout control;
            // CurrentTool was cleared first to release the prior tool.
            control.CurrentTool = command as ITool;
            return true;
        }
    }
}
