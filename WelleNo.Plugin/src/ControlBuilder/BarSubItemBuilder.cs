/*
 * Builds a DevExpress BarSubItem for "BarSubItem"; SetProperty handles nothing and always returns
 * false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarSubItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarSubItem";

        public object CreateControl()
        {
            return new BarSubItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
