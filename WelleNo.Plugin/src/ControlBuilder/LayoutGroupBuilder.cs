/*
 * Builds a DevExpress LayoutGroup for "LayoutGroup" and serves as the base of the document and
 * tabbed group builders, which reuse its width handling.
 */
using DevExpress.Xpf.Docking;
using System;
using System.Linq;
using System.Windows;

namespace WelleNo.Plugin.ControlBuilder
{
    class LayoutGroupBuilder : IControlBuilder
    {
        public virtual string CanCreateControlType => "LayoutGroup";

        public virtual object CreateControl()
        {
            return new LayoutGroup();
        }

        public virtual bool SetProperty(object control, string propertyName, string propertyValue)
        {

            // "*" becomes 1 star, "3*" becomes 3 star, and "200" becomes 200 pixels; any other
            // property name returns false.
            if (propertyName=="Width"|| propertyName== "ItemWidth")
            {
                (control as BaseLayoutItem).ItemWidth = propertyValue.Contains("*") ? new GridLength( propertyValue=="*"?1:double.Parse(propertyValue.Replace("*", "")), GridUnitType.Star) : new GridLength(double.Parse(propertyValue), GridUnitType.Pixel);
                return true;
            }
            return false;
        }
    }
}
