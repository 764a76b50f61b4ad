/*
 * Builds a BarEditItem whose editor is a popup color editor (PopupColorEditSettings) for
 * "BarColorEditItem"; SetProperty handles nothing and always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarColorEditItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarColorEditItem";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new PopupColorEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
