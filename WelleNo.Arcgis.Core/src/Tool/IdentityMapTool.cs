/*
 * Map toolbar entry that installs the identify tool as the active tool, so later clicks on the map
 * identify features.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class IdentityMapTool : GisTool<AxMapControl>
    {
        public override string Name => "要素识别";
        public override string Icon { get; set; } = "\ue783";

        public IdentityMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // Clearing CurrentTool first releases the previous tool before OnCreate binds the new
            // one to the control.
            control.CurrentTool = null;
            var tool = new ControlsMapIdentifyToolClass();
            tool.OnCreate(control.Object);
            control.CurrentTool = tool;
            return true;
        }
    }
}
