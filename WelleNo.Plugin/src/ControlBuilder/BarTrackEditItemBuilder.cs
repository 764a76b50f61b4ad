/*
 * Builds a BarEditItem with TrackBarEditSettings for "BarTrackEditItem" and sets Maximum, Minimum
 * and SmallStep from text. Any other name returns false.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarTrackEditItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarTrackEditItem";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new TrackBarEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            var item = control as BarEditItem;
            switch (propertyName)
            {
                case "Maximum":
                    // Parsing uses the current culture. A value that fails to parse leaves the
                    // setting unchanged but still returns true, so the name counts as handled; for
                    // example, "abc" keeps the previous Maximum.
                    if (double.TryParse(propertyValue,out var v1))
                    {
                        (item.EditSettings as TrackBarEditSettings).Maximum = v1;
                    }
                    return true;
                case "Minimum":
                    if (double.TryParse(propertyValue, out var v2))
                    {
                        (item.EditSettings as TrackBarEditSettings).Minimum = v2;
                    }
                    return true;
                case "SmallStep":
                    if (double.TryParse(propertyValue, out var v3))
                    {
                        (item.EditSettings as TrackBarEditSettings).SmallStep = v3;
                    }
                    return true;
                default: return false;
            }
        }
    }
}
