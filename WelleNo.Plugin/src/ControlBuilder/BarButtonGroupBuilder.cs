/*
 * Builds a DevExpress BarButtonGroup for the type name "BarButtonGroup"; SetProperty handles
 * nothing and always returns false.
 */
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.ControlBuilder
{
    class BarButtonGroupBuilder : IControlBuilder
    {
        public string CanCreateControlType => "BarButtonGroup";

        public object CreateControl()
        {
            return new BarButtonGroup();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
