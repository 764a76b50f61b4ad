/*
 * Map toolbar entry that makes the pan tool the map control's active tool.
 */
using ESRI.ArcGIS.Controls;

namespace WelleNo.Arcgis.Core.Tool
{
    public class PanMapTool : GisTool<AxMapControl>
    {
        public override string Name => "拖动";
        public override string Icon { get; set; } = "\ue7c9";

        public PanMapTool()
        {

        }
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            // A null control is reported as failure and no state is changed.
            if (control == null)
            {
                return false;
            }
            // The mouse pointer is reset to the default before the pan tool is installed.
            control.MousePointer = esriControlsMousePointer.esriPointerDefault;
            control.CurrentTool = null;
            var tool = new ControlsMapPanToolClass();
            // OnCreate binds the tool to the control's object; it must run before the tool is
            // assigned.
            tool.OnCreate(control.Object);
            control.CurrentTool = tool;
            return true;
        }
    }
}
