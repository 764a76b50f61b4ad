/*
 * Map tool that runs the stock ArcGIS add-data command against a map control; it can always
 * execute and always reports success.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using System;

namespace WelleNo.Arcgis.Core.Tool
{
    public class AddDataMapTool : GisTool<AxMapControl>
    {
        public override string Name => "添加数据";
        protected override bool OnCanExecute(AxMapControl control)
        {
            return true;
        }

        protected override bool OnExecute(AxMapControl control)
        {
            control.CurrentTool = null;

            var mAddData = new ControlsAddDataCommandClass();
            // OnCreate must come before OnClick so the command is bound to this map control when
            // its dialog opens.
            mAddData.OnCreate(control.Object);              
            mAddData.OnClick();
            return true;
        }

        public override string Icon { get; set; } = "\uE109";
    }
}
