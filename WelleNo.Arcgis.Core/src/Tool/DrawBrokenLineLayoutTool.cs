/*
 * A page layout tool that makes the ArcGIS new-line tool the control's current tool, so later
 * mouse input on the layout draws lines. It can always run.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using System;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 绘制折线
    /// </summary>
    public class DrawBrokenLineLayoutTool : GisTool<AxPageLayoutControl>
    {
        public override string Name
        {
            get
            {
                return "绘制折线";
            }
        }

        protected override bool OnCanExecute(AxPageLayoutControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxPageLayoutControl control)
        {
            // The current tool is cleared first, and OnCreate hooks the command to the control
            // before it becomes current.
            control.CurrentTool = null;
            ICommand command = new ControlsNewLineToolClass();
            command.OnCreate(control.Object);
            control.CurrentTool = command as ITool;
            return true;
        }

        public override string Icon { get; set; } = "\uE971";
    }
}
