/*
 * Builds a DevExpress TabbedGroup for "TabbedGroup" and inherits LayoutGroupBuilder's width
 * handling unchanged; the SetProperty override only forwards to the base.
 */
using DevExpress.Xpf.Docking;
using System.Windows;

namespace WelleNo.Plugin.ControlBuilder
{
    class TabbedGroupBuilder : LayoutGroupBuilder
    {
        public override string CanCreateControlType => "TabbedGroup";

        public override object CreateControl()
        {
            return new TabbedGroup();
        }

        public override bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return base.SetProperty(control, propertyName, propertyValue);
        }
    }
}
