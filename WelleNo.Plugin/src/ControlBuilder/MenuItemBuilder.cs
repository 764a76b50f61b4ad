/*
 * Builds a WPF MenuItem for "MenuItem" and handles only Icon. It loads an image from an absolute
 * URI, or from a path relative to the application base directory.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WelleNo.Plugin.ControlBuilder
{
    class MenuItemBuilder : IControlBuilder
    {
        public string CanCreateControlType => "MenuItem";

        public object CreateControl()
        {
            return new MenuItem();
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            var menu = control as MenuItem;
            if (propertyName == "Icon" && Uri.TryCreate(propertyValue, UriKind.RelativeOrAbsolute, out var uri))
            {
                uri = uri.IsAbsoluteUri ? uri : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, propertyValue));
                try
                {
                    menu.Icon = new Image() { Source = new BitmapImage(uri) };
                }
                catch (FileNotFoundException)
                {
                    // A missing file leaves the raw text as the icon; any other exception
                    // propagates.
                    menu.Icon = propertyValue;
                }
                // Returns true whenever the name is Icon and the value formed a URI, even if only
                // text was set.
                return true;
            }
            return false;
        }
    }
}
