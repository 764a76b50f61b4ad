/*
 * Map toolbar entry that installs the feature-selection tool as the map control's active tool.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace WelleNo.Arcgis.Core.Tool
{
    public class SelectElementMapTool : GisTool<AxMapControl>
    {
        public override string Name => "选择元素";
        public override string Icon { get; set; } = "\uf5ef";

        public SelectElementMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // Unlike the other map tools here, CurrentTool is not cleared first; the assignment
            // below replaces the current tool directly.
            ControlsSelectFeaturesToolClass command = new ControlsSelectFeaturesToolClass();
            command.OnCreate(control.Object);
            control.CurrentTool = command;
            return true;
        }
    }
}
