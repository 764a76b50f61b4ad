/*
 * Builds a BarEditItem with CheckEditSettings under the name "CheckEdit", not a Bar-prefixed name;
 * SetProperty handles nothing and always returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;
using WelleNo.Plugin.DataBinding;

namespace WelleNo.Plugin.ControlBuilder
{
    class CheckEditBuilder : IControlBuilder
    {
        public string CanCreateControlType => "CheckEdit";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new CheckEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
