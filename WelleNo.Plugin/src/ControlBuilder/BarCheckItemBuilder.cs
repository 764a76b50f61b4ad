/*
 * Builds a DevExpress BarCheckItem for the type name "BarCheckItem"; SetProperty handles nothing
 * and always returns false.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarCheckItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarCheckItem";

        public object CreateControl()
        {
            return new BarCheckItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
