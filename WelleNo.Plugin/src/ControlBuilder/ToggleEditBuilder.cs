/*
 * Builds a BarEditItem with ToggleSwitchEditSettings for "ToggleEdit"; SetProperty handles nothing
 * and always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;

namespace WelleNo.Plugin.ControlBuilder
{
    class ToggleEditBuilder : IControlBuilder
    {
        public string CanCreateControlType => "ToggleEdit";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new ToggleSwitchEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
