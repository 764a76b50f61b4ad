/*
 * Builds a BarEditItem with FontEditSettings for "BarFontEditItem"; SetProperty handles nothing
 * and always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarFontEditItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarFontEditItem";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new FontEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
