/*
 * Ribbon menu appearance settings: the menu button starts visible, panel height is NaN meaning
 * none set, and each instance gets its own light gray 240,240,240 brush.
 */
namespace WelleNo.Plugin
{
    using System.Windows.Media;

    public class RibbonMenuModifyOptions
    {
        public bool IsMenuButtonVisible { get; set; } = true;

        public double PanelHeight { get; set; } = double.NaN;

        public Brush PanelBackground { get; set; } = new SolidColorBrush(Color.FromRgb(240, 240, 240));


        internal RibbonMenuModifyOptions()
        {

        }
    }
}
