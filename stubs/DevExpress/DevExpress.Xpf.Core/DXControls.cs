// Stand-in for DevExpress.Xpf.Core's DXWindow, DXTabControl, DXTabItem and SimpleButton (DevExpress WPF
// controls): the plain WPF window, tab control (raising its own selection event), tab item and button.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public class DXTabControl : TabControl
    {
        public new event TabControlSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(SelectedIndex, SelectedItem));
        }

        public void AddNewTabItem() => Items.Add(new DXTabItem());
    }

    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(int newSelectedIndex, object newSelectedItem)
        {
            NewSelectedIndex = newSelectedIndex;
            NewSelectedItem = newSelectedItem;
        }

        public int NewSelectedIndex { get; }

        public object NewSelectedItem { get; }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public class DXTabItem : TabItem
    {
    }

    public class SimpleButton : Button
    {
    }
}
