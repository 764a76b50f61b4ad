/*
 * Builds a DevExpress LayoutPanel for "LayoutPanel" and converts width and height text into
 * GridLength values. It uses the same rules as LayoutGroupBuilder without deriving from it.
 */
using DevExpress.Xpf.Docking;
using System;
using System.Linq;
using System.Windows;

namespace WelleNo.Plugin.ControlBuilder
{
    class LayoutPanelBuilder : IControlBuilder
    {
        public virtual string CanCreateControlType => "LayoutPanel";

        public virtual object CreateControl()
        {
            return new LayoutPanel();
        }

        public virtual bool SetProperty(object control, string propertyName, string propertyValue)
        {
            // Any value containing '*' is a star weight, so "*" is 1 and "2.5*" is 2.5; any other
            // value is parsed as pixels.
            if (propertyName == "Width" || propertyName == "ItemWidth")
            {
                (control as BaseLayoutItem).ItemWidth = propertyValue.Contains("*") ? new GridLength(propertyValue == "*" ? 1 : double.Parse(propertyValue.Replace("*", "")), GridUnitType.Star) : new GridLength(double.Parse(propertyValue), GridUnitType.Pixel);
                return true;
            }
            if (propertyName == "Height" || propertyName == "ItemHeight")
            {
                (control as BaseLayoutItem).ItemHeight =  propertyValue.Contains("*") ? new GridLength(propertyValue == "*" ? 1 : double.Parse(propertyValue.Replace("*", "")), GridUnitType.Star) : new GridLength(double.Parse(propertyValue), GridUnitType.Pixel);
                return true;
            }
            return false;
        }
    }
}
