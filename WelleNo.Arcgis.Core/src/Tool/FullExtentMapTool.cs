/*
 * A map control tool that clears the current tool and then runs the ArcGIS full-extent command
 * once, so the map zooms out to its full extent. It can always run.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using System;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 缩放至全图范围
    /// </summary>
    public class FullExtentMapTool : GisTool<AxMapControl>
    {
        public override string Name
        {
            get
            {
                return "全图";
            }
        }

        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;
            // OnCreate ties the command to the map control, and OnClick applies the zoom.
            ControlsMapFullExtentCommandClass cmd = new ControlsMapFullExtentCommandClass();
            cmd.OnCreate(control.Object);
            cmd.OnClick();
            return true;
        }

        public override string Icon { get; set; } = "\uE128";
    }
}
