/*
 * Builds a DevExpress ToolBarControl for "ToolBarControl"; SetProperty handles nothing and always
 * returns false.
 */
using DevExpress.Xpf.Bars;

namespace WelleNo.Plugin.ControlBuilder
{
    class ToolBarControlBuilder : IControlBuilder
    {
        public string CanCreateControlType => "ToolBarControl";

        public object CreateControl()
        {
            return new ToolBarControl();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            return false;
        }
    }
}
