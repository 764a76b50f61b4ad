/*
 * Builds a BarEditItem with ComboBoxEditSettings for "BarComboBoxEditItem". It handles one
 * property, Items, which replaces the drop-down list from a semicolon-separated string.
 */
using System;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Extension;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarComboBoxEditItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarComboBoxEditItem";

        public object CreateControl()
        {
            return new BarEditItem() { EditSettings = new ComboBoxEditSettings() };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            var item = control as BarEditItem;
            switch (propertyName)
            {
                case "Items":
                    if ((item.EditSettings as ComboBoxEditSettings).Items.Count > 0)
                    {
                        (item.EditSettings as ComboBoxEditSettings).Items.Clear();
                    }
                    // Split keeps empty pieces, so "A;;B" adds "A", "" and "B". A null value
                    // leaves the list empty, yet the call still returns true.
                    propertyValue?.Split(';')?.ForEach(p => (item.EditSettings as ComboBoxEditSettings).Items.Add(p));
                    return true;
                default:
                    return false;
            }
        }
    }
}
