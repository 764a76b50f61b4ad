/*
 * Builds a WPF UniformGrid, stretched in both directions, for "UniformGrid" and sets its row and
 * column counts from integer text; other names return false.
 */
using System.Windows;

namespace WelleNo.Plugin.ControlBuilder
{
    class UniformGridBuilder : IControlBuilder
    {
        public string CanCreateControlType => "UniformGrid";

        public object CreateControl()
        {
            return new System.Windows.Controls.Primitives.UniformGrid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment=VerticalAlignment.Stretch };
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            var grid = control as System.Windows.Controls.Primitives.UniformGrid;
            switch (propertyName)
            {
                case "Rows":
                    // An unparseable count leaves the grid unchanged but still returns true; for
                    // example, "two" keeps the current Rows.
                    if (int.TryParse(propertyValue,out var r))
                    {
                        grid.Rows = r;
                    }
                    return true;
                // Both spellings set the column count.
                case "Columns":
                case "Coloums":
                    if (int.TryParse(propertyValue, out var c))
                    {
                        grid.Columns = c;
                    }
                    return true;
                default:
                    return false;
            }
        }
    }
}
