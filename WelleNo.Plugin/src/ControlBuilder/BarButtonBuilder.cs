/*
 * Builds a DevExpress BarButtonItem for the type name "BarButtonItem"; it handles no property, so
 * SetProperty always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarButtonBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarButtonItem";

        public object CreateControl()
        {
            return new BarButtonItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
