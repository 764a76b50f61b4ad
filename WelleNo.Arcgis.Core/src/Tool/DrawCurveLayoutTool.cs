/*
 * A page layout tool that sets the ArcGIS new-curve tool as the control's current tool, so the
 * user then draws curves on the layout with the mouse. It can always run.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using System;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 绘制曲线
    /// </summary>
    public class DrawCurveLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name
        {
            get
            {
                return "绘制曲线";
            }
        }

        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            // The existing tool is cleared, and OnCreate ties the command to the control before it
            // becomes current.
            control.CurrentTool = null;
            ICommand command = new ControlsNewCurveToolClass();
            command.OnCreate(control.Object);
            control.CurrentTool = command as ITool;
            return true;
        }

        public override string Icon { get; set; } = "\uF460";
    }
}
