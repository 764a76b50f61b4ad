/*
 * Builds a DevExpress BarItemSeparator for "BarItemSeparator"; SetProperty handles nothing and
 * always returns false.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarItemSeparatorBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarItemSeparator";

        public object CreateControl()
        {
            return new BarItemSeparator();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
