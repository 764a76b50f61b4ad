// Stand-in for DevExpress.Xpf.Docking and DevExpress.Xpf.Layout.Core (DevExpress WPF dock layout): the dock manager
// shows its LayoutRoot under a bar of its closed panels; a LayoutGroup lays its shown items out in a WPF Grid, side by
// side (Horizontal) or one under another, each in a column or row of its ItemWidth or ItemHeight, with a GridSplitter
// between them whose drag is written back to the sizes; a LayoutPanel shows a caption bar (Caption, a close button
// while AllowClose) above its Content, and closing it (Closed, CloseCommand) takes it out of its group onto the
// manager's bar until Closed is false again (or its button there is clicked); a TabbedGroup or DocumentGroup shows
// its items as the tabs of a WPF TabControl whose selection is SelectedTabIndex both ways and raises
// SelectedItemChanged when another item is selected; a panel closed there leaves the group. Docking adds the item
// to the target group.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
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
        /// <summary>
        /// AllowContextMenu, AllowDrag, AllowMove, AllowDock, AllowFloat, AllowMaximize,
        /// AllowMinimize and AllowHide are only stored in this stub and nothing reads them, unlike
        /// DevExpress, where they enable or block those user actions.
        /// </summary>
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

        private UIElement view;

        public LayoutGroup Parent { get; internal set; }

        /// <summary>The element that shows the item, built by each kind of item; the item's only visual child.</summary>
        internal UIElement View
        {
            get => view;
            set
            {
                if (view != null)
                {
                    RemoveVisualChild(view);
                    RemoveLogicalChild(view);
                }
                view = value;
                AddVisualChild(view);
                AddLogicalChild(view);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => view == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => view;

        protected override IEnumerator LogicalChildren => (view == null ? new object[0] : new object[] { view }).GetEnumerator();

        /// <summary>The group lays its items out again when one is hidden or shown or sized anew.</summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty || e.Property == ItemWidthProperty || e.Property == ItemHeightProperty)
                Parent?.Relayout();
        }
    }

    public class ContentItem : BaseLayoutItem
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(ContentItem));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class LayoutPanel : ContentItem
    {
        /// <summary>
        /// Closing takes the panel out of Items only when its parent is a TabbedGroup; in a plain
        /// LayoutGroup it stays in Items and only drops out of the grid on Relayout, unlike
        /// DevExpress, which moves a closed panel out of its group into the manager's closed
        /// panels.
        /// </summary>
        public static readonly DependencyProperty ClosedProperty = DependencyProperty.Register(nameof(Closed), typeof(bool), typeof(LayoutPanel), new PropertyMetadata(false, (d, e) =>
        {
            var panel = (LayoutPanel)d;
            if (panel.Closed && panel.Parent is TabbedGroup tabs)
                tabs.Items.Remove(panel);
            panel.Parent?.Relayout();
            panel.FindManager()?.ShowClosed(panel);
        }));

        public LayoutPanel()
        {
            var caption = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 2, 4, 2) };
            caption.SetBinding(ContentPresenter.ContentProperty, BarLinks.Bind(this, CaptionProperty));
            var close = new Button { Content = "\u2715", Padding = new Thickness(4, 0, 4, 0), Margin = new Thickness(2), Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
            close.SetBinding(VisibilityProperty, BarLinks.Multi(this, v => v[0] as bool? == false ? Visibility.Collapsed : Visibility.Visible, AllowCloseProperty));
            close.Click += (s, e) => Closed = true;
            var bar = new DockPanel();
            DockPanel.SetDock(close, Dock.Right);
            bar.Children.Add(close);
            bar.Children.Add(caption);
            var captionBar = new Border { Child = bar, Background = SystemColors.ControlBrush, BorderBrush = SystemColors.ControlDarkBrush, BorderThickness = new Thickness(0, 0, 0, 1) };
            // The caption bar (with the close button) shows while ShowCaption is on, in a tabbed group too.
            captionBar.SetBinding(VisibilityProperty, BarLinks.Multi(this, v => v[0] as bool? == false ? Visibility.Collapsed : Visibility.Visible, ShowCaptionProperty));
            var content = new ContentPresenter();
            content.SetBinding(ContentPresenter.ContentProperty, BarLinks.Bind(this, ContentProperty));
            var root = new DockPanel();
            DockPanel.SetDock(captionBar, Dock.Top);
            root.Children.Add(captionBar);
            root.Children.Add(content);
            View = root;
        }

        /// <summary>Whether the panel is closed (hidden from the dock layout); the manager shows it again when set to false.</summary>
        public bool Closed { get => (bool)GetValue(ClosedProperty); set => SetValue(ClosedProperty, value); }

        /// <summary>Closes the panel.</summary>
        public System.Windows.Input.ICommand CloseCommand => new DevExpress.Mvvm.DelegateCommand(() => Closed = true);

        /// <summary>The manager whose layout root holds the panel (through its groups).</summary>
        private DockLayoutManager FindManager()
        {
            BaseLayoutItem root = this;
            while (root.Parent != null)
                root = root.Parent;
            var holder = LogicalTreeHelper.GetParent(root);
            return holder as DockLayoutManager ?? (holder == null ? null : LogicalTreeHelper.GetParent(holder) as DockLayoutManager);
        }
    }

    [System.Windows.Markup.ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal,
            (d, e) => ((LayoutGroup)d).Relayout()));

        private readonly System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();
        private bool keepLayout;

        public LayoutGroup()
        {
            Items.CollectionChanged += (s, e) =>
            {
                foreach (BaseLayoutItem item in e.OldItems ?? new BaseLayoutItem[0])
                {
                    if (item.Parent == this)
                        item.Parent = null;
                }
                foreach (BaseLayoutItem item in e.NewItems ?? new BaseLayoutItem[0])
                {
                    item.Parent = this;
                }
                Relayout();
            };
            View = grid;
        }

        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();

        /// <summary>
        /// Puts each shown item (not collapsed, not a closed panel) in a column of its ItemWidth (Horizontal) or a row
        /// of its ItemHeight, with a splitter between neighbours; a finished drag keeps the new sizes in the items.
        /// Items that stay shown stay in the grid (a hosted map keeps its window).
        /// </summary>
        internal virtual void Relayout()
        {
            if (keepLayout)
                return;
            var horizontal = Orientation == Orientation.Horizontal;
            var shown = Items.Where(item => item.Visibility != Visibility.Collapsed && (item as LayoutPanel)?.Closed != true).ToList();
            foreach (var child in grid.Children.OfType<UIElement>().Where(child => !shown.Contains(child)).ToList())
            {
                grid.Children.Remove(child);
            }
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();
            foreach (var item in shown)
            {
                if (item != shown[0])
                {
                    var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Background = SystemColors.ControlBrush };
                    if (horizontal)
                        splitter.Width = 5;
                    else
                        splitter.Height = 5;
                    splitter.DragCompleted += (s, e) => KeepSizes(horizontal);
                    AddCell(splitter, GridLength.Auto, horizontal);
                }
                AddCell(item, horizontal ? item.ItemWidth : item.ItemHeight, horizontal);
            }
        }

        private void AddCell(UIElement element, GridLength size, bool horizontal)
        {
            if (horizontal)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
            else
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
            System.Windows.Controls.Grid.SetColumn(element, horizontal ? grid.ColumnDefinitions.Count - 1 : 0);
            System.Windows.Controls.Grid.SetRow(element, horizontal ? 0 : grid.RowDefinitions.Count - 1);
            if (!grid.Children.Contains(element))
                grid.Children.Add(element);
        }

        private void KeepSizes(bool horizontal)
        {
            keepLayout = true;
            foreach (var item in Items)
            {
                if (item.Parent == this && VisualTreeHelper.GetParent(item) == grid)
                {
                    if (horizontal)
                        item.ItemWidth = grid.ColumnDefinitions[System.Windows.Controls.Grid.GetColumn(item)].Width;
                    else
                        item.ItemHeight = grid.RowDefinitions[System.Windows.Controls.Grid.GetRow(item)].Height;
                }
            }
            keepLayout = false;
        }
    }

    public class TabbedGroup : LayoutGroup
    {
        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register(nameof(SelectedTabIndex), typeof(int), typeof(TabbedGroup), new PropertyMetadata(-1,
            (d, e) => ((TabbedGroup)d).OnSelectedTabChanged()));

        private BaseLayoutItem shownItem;

        /// <summary>One tab per item: the header is its TabCaption or Caption, hidden with the item or when the panel is closed.</summary>
        public TabbedGroup()
        {
            var tabs = new TabControl();
            tabs.SetBinding(Selector.SelectedIndexProperty, BarLinks.Bind(this, SelectedTabIndexProperty, BindingMode.TwoWay));
            BarLinks.Sync(tabs.Items, Items, item =>
            {
                var tab = new TabItem { Content = item };
                tab.SetBinding(HeaderedContentControl.HeaderProperty, BarLinks.Multi(item, v => v[0] ?? v[1], TabCaptionProperty, CaptionProperty));
                tab.SetBinding(VisibilityProperty, BarLinks.Multi(item, v => (v[0] as Visibility? ?? Visibility.Visible) == Visibility.Visible && v[1] as bool? != true ? Visibility.Visible : Visibility.Collapsed,
                    VisibilityProperty, LayoutPanel.ClosedProperty));
                return tab;
            }, tab => ((TabItem)tab).Content = null);
            View = tabs;
        }

        public int SelectedTabIndex { get => (int)GetValue(SelectedTabIndexProperty); set => SetValue(SelectedTabIndexProperty, value); }

        public BaseLayoutItem SelectedItem => ItemAt(SelectedTabIndex);

        public int VisiblePagesCount => Items.Count(p => p.Visibility == Visibility.Visible);

        /// <summary>
        /// Only stored; no items are generated from it, unlike DevExpress, which builds the group's
        /// items from this source.
        /// </summary>
        public object ItemsSource { get; set; }

        public void Add(BaseLayoutItem item)
        {
            Items.Add(item);
            item.Parent = this;
        }

        /// <summary>The tabs follow the items themselves.</summary>
        internal override void Relayout()
        {
        }

        private BaseLayoutItem ItemAt(int index) => index >= 0 && index < Items.Count ? Items[index] : null;

        /// <summary>
        /// SelectedItemChanged when another item is selected (a closed tab's neighbour at the same index too), but not
        /// while the tab control passes through no selection to the next tab, nor when only the index moves.
        /// </summary>
        private void OnSelectedTabChanged()
        {
            if (SelectedTabIndex < 0 && Items.Count > 0 || shownItem == SelectedItem)
                return;
            var old = shownItem;
            shownItem = SelectedItem;
            SelectedItemChanged?.Invoke(this, new Base.SelectedItemChangedEventArgs(old, shownItem));
        }

        public event Base.SelectedItemChangedEventHandler SelectedItemChanged;
    }

    public class DocumentGroup : TabbedGroup
    {
    }

    /// <summary>
    /// Declares only Dock in this stub; the DevExpress controller also offers other layout actions,
    /// such as closing and floating items.
    /// </summary>
    public interface IDockController
    {
        bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type);
    }

    internal sealed class DockController : IDockController
    {
        /// <summary>
        /// Left and Top insert the item first in the target's group, and Right, Bottom, Fill and
        /// None all append it; no new group is formed beside the target, unlike DevExpress, which
        /// places the item at that side of the target or, for Fill, into it.
        /// </summary>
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

    /// <summary>Shows its LayoutRoot under a bar with a button per closed panel (its caption), which opens the panel again.</summary>
    [System.Windows.Markup.ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : ContentControl
    {
        public static readonly DependencyProperty LayoutRootProperty = DependencyProperty.Register(nameof(LayoutRoot), typeof(LayoutGroup), typeof(DockLayoutManager), new PropertyMetadata(null, (d, e) =>
        {
            var panel = (DockPanel)((DockLayoutManager)d).Content;
            panel.Children.Remove(e.OldValue as UIElement);
            if (e.NewValue != null)
                panel.Children.Add((UIElement)e.NewValue);
        }));

        private readonly WrapPanel closedBar = new WrapPanel { Visibility = Visibility.Collapsed };
        private readonly System.Collections.Generic.Dictionary<LayoutPanel, Button> closedButtons = new System.Collections.Generic.Dictionary<LayoutPanel, Button>();

        public DockLayoutManager()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(closedBar, Dock.Top);
            panel.Children.Add(closedBar);
            Content = panel;
        }

        public LayoutGroup LayoutRoot { get => (LayoutGroup)GetValue(LayoutRootProperty); set => SetValue(LayoutRootProperty, value); }

        public IDockController DockController { get; } = new DockController();

        /// <summary>
        /// Only stored; no panel ever floats in this stub, unlike DevExpress, where this property
        /// chooses how floating panels are hosted.
        /// </summary>
        public FloatingMode FloatingMode { get; set; }

        /// <summary>
        /// Only stored and read by nothing here, unlike DevExpress, where it changes how the
        /// manager works alongside hosted Win32 content.
        /// </summary>
        public bool EnableWin32Compatibility { get; set; }

        internal void ShowClosed(LayoutPanel panel)
        {
            if (panel.Closed && !closedButtons.ContainsKey(panel))
            {
                var button = new Button { Padding = new Thickness(6, 1, 6, 1), Margin = new Thickness(1) };
                button.SetBinding(ContentProperty, BarLinks.Bind(panel, BaseLayoutItem.CaptionProperty));
                button.Click += (s, e) => panel.Closed = false;
                closedButtons[panel] = button;
                closedBar.Children.Add(button);
            }
            else if (!panel.Closed && closedButtons.TryGetValue(panel, out var button))
            {
                closedButtons.Remove(panel);
                closedBar.Children.Remove(button);
            }
            closedBar.Visibility = closedButtons.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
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
