/*
 * Builds a DevExpress BarSplitButtonItem for "BarSplitButtonItem"; SetProperty handles nothing and
 * always returns false.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarSplitButtonItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarSplitButtonItem";

        public object CreateControl()
        {
            return new BarSplitButtonItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
