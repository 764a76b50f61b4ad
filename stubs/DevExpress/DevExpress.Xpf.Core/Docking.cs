// Stand-in for DevExpress.Xpf.Docking and DevExpress.Xpf.Layout.Core (DevExpress WPF dock layout): the dock
// manager, layout groups and panels as plain WPF elements; docking adds the item to the target group.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Layout.Core
{
    public enum DockType
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Fill
    }
}

namespace DevExpress.Xpf.Docking
{
    public enum FloatingMode
    {
        Window,
        Desktop,
        Adorner
    }

    public abstract class BaseLayoutItem : Control
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(nameof(Caption), typeof(object), typeof(BaseLayoutItem));
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(nameof(ItemWidth), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(nameof(ItemHeight), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public static readonly DependencyProperty AllowContextMenuProperty = DependencyProperty.Register(nameof(AllowContextMenu), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register(nameof(AllowDrag), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register(nameof(AllowClose), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public GridLength ItemWidth { get => (GridLength)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
        public GridLength ItemHeight { get => (GridLength)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public bool AllowContextMenu { get => (bool)GetValue(AllowContextMenuProperty); set => SetValue(AllowContextMenuProperty, value); }
        public bool AllowDrag { get => (bool)GetValue(AllowDragProperty); set => SetValue(AllowDragProperty, value); }
        public bool AllowClose { get => (bool)GetValue(AllowCloseProperty); set => SetValue(AllowCloseProperty, value); }

        public static readonly DependencyProperty TabCaptionProperty = DependencyProperty.Register(nameof(TabCaption), typeof(object), typeof(BaseLayoutItem));
        public object TabCaption { get => GetValue(TabCaptionProperty); set => SetValue(TabCaptionProperty, value); }
        public static readonly DependencyProperty AllowMoveProperty = DependencyProperty.Register(nameof(AllowMove), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowMove { get => (bool)GetValue(AllowMoveProperty); set => SetValue(AllowMoveProperty, value); }
        public static readonly DependencyProperty AllowDockProperty = DependencyProperty.Register(nameof(AllowDock), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowDock { get => (bool)GetValue(AllowDockProperty); set => SetValue(AllowDockProperty, value); }
        public static readonly DependencyProperty AllowFloatProperty = DependencyProperty.Register(nameof(AllowFloat), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowFloat { get => (bool)GetValue(AllowFloatProperty); set => SetValue(AllowFloatProperty, value); }
        public static readonly DependencyProperty AllowMaximizeProperty = DependencyProperty.Register(nameof(AllowMaximize), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowMaximize { get => (bool)GetValue(AllowMaximizeProperty); set => SetValue(AllowMaximizeProperty, value); }
        public static readonly DependencyProperty AllowMinimizeProperty = DependencyProperty.Register(nameof(AllowMinimize), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowMinimize { get => (bool)GetValue(AllowMinimizeProperty); set => SetValue(AllowMinimizeProperty, value); }
        public static readonly DependencyProperty AllowHideProperty = DependencyProperty.Register(nameof(AllowHide), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool AllowHide { get => (bool)GetValue(AllowHideProperty); set => SetValue(AllowHideProperty, value); }
        public static readonly DependencyProperty ShowCaptionProperty = DependencyProperty.Register(nameof(ShowCaption), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));
        public bool ShowCaption { get => (bool)GetValue(ShowCaptionProperty); set => SetValue(ShowCaptionProperty, value); }

        public LayoutGroup Parent { get; internal set; }
    }

    public class ContentItem : BaseLayoutItem
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(ContentItem));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class LayoutPanel : ContentItem
    {
        /// <summary>Whether the panel is closed (hidden from the dock layout); the manager shows it again when set to false.</summary>
        public bool Closed { get; set; }

        /// <summary>Closes the panel.</summary>
        public System.Windows.Input.ICommand CloseCommand => new DevExpress.Mvvm.DelegateCommand(() => Closed = true);
    }

    [System.Windows.Markup.ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal));

        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();
    }

    public class TabbedGroup : LayoutGroup
    {
        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register(nameof(SelectedTabIndex), typeof(int), typeof(TabbedGroup), new PropertyMetadata(-1,
            (d, e) => ((TabbedGroup)d).SelectedItemChanged?.Invoke(d, new Base.SelectedItemChangedEventArgs(((TabbedGroup)d).ItemAt((int)e.OldValue), ((TabbedGroup)d).SelectedItem))));

        public int SelectedTabIndex { get => (int)GetValue(SelectedTabIndexProperty); set => SetValue(SelectedTabIndexProperty, value); }

        public BaseLayoutItem SelectedItem => ItemAt(SelectedTabIndex);

        public int VisiblePagesCount => System.Linq.Enumerable.Count(Items, p => p.Visibility == Visibility.Visible);

        public object ItemsSource { get; set; }

        public void Add(BaseLayoutItem item)
        {
            Items.Add(item);
            item.Parent = this;
        }

        private BaseLayoutItem ItemAt(int index) => index >= 0 && index < Items.Count ? Items[index] : null;

        public event Base.SelectedItemChangedEventHandler SelectedItemChanged;
    }

    public class DocumentGroup : TabbedGroup
    {
    }

    public interface IDockController
    {
        bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type);
    }

    internal sealed class DockController : IDockController
    {
        public bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type)
        {
            var group = target as LayoutGroup ?? target?.Parent;
            if (group == null || item == null)
                return false;
            item.Parent?.Items.Remove(item);
            if (type == DockType.Left || type == DockType.Top)
                group.Items.Insert(0, item);
            else
                group.Items.Add(item);
            item.Parent = group;
            return true;
        }
    }

    [System.Windows.Markup.ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : Control
    {
        public static readonly DependencyProperty LayoutRootProperty = DependencyProperty.Register(nameof(LayoutRoot), typeof(LayoutGroup), typeof(DockLayoutManager));

        public LayoutGroup LayoutRoot { get => (LayoutGroup)GetValue(LayoutRootProperty); set => SetValue(LayoutRootProperty, value); }

        public IDockController DockController { get; } = new DockController();

        public FloatingMode FloatingMode { get; set; }

        public bool EnableWin32Compatibility { get; set; }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class SelectedItemChangedEventArgs : System.EventArgs
    {
        public SelectedItemChangedEventArgs(BaseLayoutItem oldItem, BaseLayoutItem item)
        {
            OldItem = oldItem;
            Item = item;
        }

        public BaseLayoutItem OldItem { get; }

        public BaseLayoutItem Item { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
