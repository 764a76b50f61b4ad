/*
 * Builds a DevExpress BarStaticItem for "BarStaticItem"; SetProperty handles nothing and always
 * returns false.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarStaticItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarStaticItem";

        public object CreateControl()
        {
            return new BarStaticItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
