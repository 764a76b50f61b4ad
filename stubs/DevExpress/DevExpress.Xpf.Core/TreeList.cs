// Stand-in for the DevExpress WPF tree list (DevExpress.Xpf.Grid TreeListControl, TreeListView, DataControlBase):
// the view is a WPF TreeView showing the control's items as a tree of nodes (see TreeListNode; built again when the
// items' list or an item's Nodes list changes), each row
// drawn by the view's row template (or template selector) with a TreeListRowData as its DataContext, else
// as the first column's field. The user's selection comes back through SelectedItem and SelectedItemChanged;
// code that sets SelectedItem selects that row and opens its parents.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(RoutedEvent routedEvent, object oldItem, object newItem) : base(routedEvent)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    /// <summary>A data control: its view is its content.</summary>
    public class DataControlBase : ContentControl
    {
        public static bool AllowInfiniteGridSize { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                ((DataControlBase)d).OnSelectedItemChanged(e.NewValue);
                ((DataControlBase)d).RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, e.OldValue, e.NewValue));
            }));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectedItemChanged), RoutingStrategy.Direct,
            typeof(SelectedItemChangedEventHandler), typeof(DataControlBase));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public event SelectedItemChangedEventHandler SelectedItemChanged
        {
            add => AddHandler(SelectedItemChangedEvent, value);
            remove => RemoveHandler(SelectedItemChangedEvent, value);
        }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;

        /// <summary>The view shows the new items.</summary>
        internal virtual void OnItemsSourceChanged(object newValue)
        {
        }

        /// <summary>The view selects the item.</summary>
        internal virtual void OnSelectedItemChanged(object newValue)
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != ItemsSourceProperty) return;
            OnItemsSourceChanged(e.NewValue);
            ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs(e.OldValue, e.NewValue));
        }
    }

    /// <summary>A tree list's view: a WPF TreeView of the control's nodes.</summary>
    public class TreeListView : ContentControl
    {
        private readonly TreeView tree = new TreeView();

        public TreeListView()
        {
            // A row's selection and expansion are the node's, so code can select a row and open its parents.
            var container = new Style(typeof(TreeViewItem));
            container.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding(nameof(TreeListNode.IsSelected)) { Mode = BindingMode.TwoWay }));
            container.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding(nameof(TreeListNode.IsExpanded)) { Mode = BindingMode.TwoWay }));
            tree.ItemContainerStyle = container;
            tree.SelectedItemChanged += (s, e) =>
            {
                if (e.NewValue is TreeListNode node) DataControl?.SetCurrentValue(DataControlBase.SelectedItemProperty, node.Content);
            };
            Content = tree;
        }

        public static readonly DependencyProperty DataRowTemplateProperty = DependencyProperty.Register(nameof(DataRowTemplate), typeof(DataTemplate), typeof(TreeListView),
            new PropertyMetadata(null, (d, e) => ((TreeListView)d).Refresh()));

        public static readonly DependencyProperty DataRowTemplateSelectorProperty = DependencyProperty.Register(nameof(DataRowTemplateSelector), typeof(DataTemplateSelector), typeof(TreeListView),
            new PropertyMetadata(null, (d, e) => ((TreeListView)d).Refresh()));

        public DataTemplate DataRowTemplate { get => (DataTemplate)GetValue(DataRowTemplateProperty); set => SetValue(DataRowTemplateProperty, value); }

        public DataTemplateSelector DataRowTemplateSelector { get => (DataTemplateSelector)GetValue(DataRowTemplateSelectorProperty); set => SetValue(DataRowTemplateSelectorProperty, value); }

        public bool AllowDragDrop { get; set; }

        public bool AllowEditing { get; set; } = true;

        private string keyFieldName, parentFieldName;

        /// <summary>The item property that holds a row's key.</summary>
        public string KeyFieldName { get => keyFieldName; set { keyFieldName = value; Refresh(); } }

        /// <summary>The item property that holds the key of a row's parent.</summary>
        public string ParentFieldName { get => parentFieldName; set { parentFieldName = value; Refresh(); } }

        /// <summary>The control this view belongs to.</summary>
        public TreeListControl DataControl { get; internal set; }

        /// <summary>The root nodes, built from the control's items.</summary>
        public System.Collections.Generic.IList<TreeListNode> Nodes { get; private set; } = new TreeListNode[0];

        /// <summary>The items' own Nodes lists that the nodes were built from; a change to one builds the tree again.</summary>
        private System.Collections.Generic.List<INotifyCollectionChanged> childLists = new System.Collections.Generic.List<INotifyCollectionChanged>();

        /// <summary>The nodes again from the control's items, drawn with the row template; the selected item stays selected and open items stay open.</summary>
        internal void Refresh()
        {
            var expanded = TreeListNode.All(Nodes).Where(p => p.IsExpanded).Select(p => p.Content).ToList();
            Nodes = TreeListNode.Build(DataControl?.ItemsSource as IEnumerable, KeyFieldName, ParentFieldName);
            TreeListNode.All(Nodes).Where(p => expanded.Contains(p.Content)).ToList().ForEach(p => p.IsExpanded = true);
            childLists.ForEach(p => p.CollectionChanged -= ChildListChanged);
            childLists = TreeListNode.All(Nodes).Select(p => p.ChildList).OfType<INotifyCollectionChanged>().ToList();
            childLists.ForEach(p => p.CollectionChanged += ChildListChanged);
            var row = new FrameworkElementFactory(typeof(ContentPresenter));
            row.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(TreeListNode.RowData)));
            if (DataRowTemplateSelector != null)
                row.SetValue(ContentPresenter.ContentTemplateSelectorProperty, DataRowTemplateSelector);
            else
                row.SetValue(ContentPresenter.ContentTemplateProperty, DataRowTemplate ?? TextTemplate(DataControl?.Columns.FirstOrDefault()?.FieldName));
            tree.ItemTemplate = new HierarchicalDataTemplate(typeof(TreeListNode)) { ItemsSource = new Binding(nameof(TreeListNode.Nodes)), VisualTree = row };
            tree.ItemsSource = Nodes;
            Select(DataControl?.SelectedItem);
        }

        private void ChildListChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        /// <summary>A row as the text of its item's field (or of the item).</summary>
        private static DataTemplate TextTemplate(string field)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(string.IsNullOrEmpty(field) ? nameof(TreeList.TreeListRowData.Row) : nameof(TreeList.TreeListRowData.Row) + "." + field));
            return new DataTemplate { VisualTree = text };
        }

        /// <summary>The item's node is selected and its parents opened.</summary>
        internal void Select(object item)
        {
            var node = TreeListNode.All(Nodes).FirstOrDefault(p => item != null && Equals(p.Content, item));
            if (node == null) return;
            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode) parent.IsExpanded = true;
            node.IsSelected = true;
        }
    }

    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(TreeListView), typeof(TreeListControl),
            new PropertyMetadata(null, (d, e) =>
            {
                var control = (TreeListControl)d;
                if (e.OldValue is TreeListView old) old.DataControl = null;
                control.Content = e.NewValue;
                if (e.NewValue is TreeListView view) { view.DataControl = control; view.Refresh(); }
            }));

        public TreeListControl()
        {
            Columns.CollectionChanged += (s, e) => View?.Refresh();
            View = new TreeListView();
        }

        public System.Collections.ObjectModel.ObservableCollection<TreeListColumn> Columns { get; } = new System.Collections.ObjectModel.ObservableCollection<TreeListColumn>();

        /// <summary>The nodes whose item is the selected item.</summary>
        public TreeListNode[] GetSelectedNodes() => TreeListNode.All(View?.Nodes).Where(p => SelectedItem != null && Equals(p.Content, SelectedItem)).ToArray();

        public TreeListView View { get => (TreeListView)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        /// <summary>The tree is built again when the items or their list change.</summary>
        internal override void OnItemsSourceChanged(object newValue)
        {
            if (observed != null) observed.CollectionChanged -= ItemsChanged;
            observed = newValue as INotifyCollectionChanged;
            if (observed != null) observed.CollectionChanged += ItemsChanged;
            View?.Refresh();
        }

        private INotifyCollectionChanged observed;

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => View?.Refresh();

        internal override void OnSelectedItemChanged(object newValue) => View?.Select(newValue);
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    /// <summary>The data context of a drawn row: the row's item.</summary>
    public class TreeListRowData : DependencyObject
    {
        public object Row { get; set; }
    }
}
