/*
 * Builds a BarEditItem with plain TextEditSettings for "BarEditItem"; SetProperty handles nothing
 * and always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarEditItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarEditItem";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new TextEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
