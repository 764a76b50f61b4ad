/*
 * Builds a DevExpress DocumentGroup for "DocumentGroup" and inherits LayoutGroupBuilder's width
 * handling unchanged; the SetProperty override only forwards to the base.
 */
using DevExpress.Xpf.Docking;

namespace WelleNo.Plugin.ControlBuilder
{
    class DocumentGroupBuilder : LayoutGroupBuilder
    {
        public override string CanCreateControlType => "DocumentGroup";

        public override object CreateControl()
        {
            return new DocumentGroup();
        }

        public override bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return base.SetProperty(control, propertyName, propertyValue);
        }
    }
}
