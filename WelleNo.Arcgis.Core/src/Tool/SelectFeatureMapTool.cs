/*
 * Map toolbar entry that clears the active tool and installs the feature-selection tool, the same
 * tool class SelectElementMapTool uses.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
namespace WelleNo.Arcgis.Core.Tool
{
    public class SelectFeatureMapTool : GisTool<AxMapControl>
    {
        public override string Name => "选择要";
        public override string Icon { get; set; } = "\uf5ef";

        public SelectFeatureMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            ControlsSelectFeaturesToolClass command = new ControlsSelectFeaturesToolClass();
            // OnCreate binds the tool to the map control's object before it is assigned as
            // CurrentTool.
            command.OnCreate(control.Object);
            control.CurrentTool = command;
            return true;
        }
    }
}
