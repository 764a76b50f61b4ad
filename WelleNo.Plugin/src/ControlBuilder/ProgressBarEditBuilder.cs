/*
 * Registers under "ProgressRing" and creates the plugin's own ProgressRing control; SetProperty
 * handles nothing and always returns false.
 */
using WelleNo.Plugin.Control;

namespace WelleNo.Plugin.ControlBuilder
{
    class ProgressBarEditBuilder : IControlBuilder
    {
        public string CanCreateControlType => "ProgressRing";

        public  object CreateControl()
        {
            return new ProgressRing() {}; ;
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
