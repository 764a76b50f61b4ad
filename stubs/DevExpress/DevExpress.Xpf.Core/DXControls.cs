// Stand-in for DevExpress.Xpf.Core's DXWindow, DXTabControl, DXTabItem and SimpleButton (DevExpress WPF
// controls): the plain WPF window, tab control, tab item and button.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public class DXTabControl : TabControl
    {
    }

    public class DXTabItem : TabItem
    {
    }

    public class SimpleButton : Button
    {
    }
}
