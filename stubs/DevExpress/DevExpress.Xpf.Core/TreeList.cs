// Stand-in for the DevExpress WPF tree list (DevExpress.Xpf.Grid TreeListControl, TreeListView, DataControlBase):
// a plain control that keeps its items, selection and row templates; no rows are drawn.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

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

    public class DataControlBase : Control
    {
        public static bool AllowInfiniteGridSize { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, e.OldValue, e.NewValue))));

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

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ItemsSourceProperty)
                ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs(e.OldValue, e.NewValue));
        }
    }

    public class TreeListView : Control
    {
        public static readonly DependencyProperty DataRowTemplateProperty = DependencyProperty.Register(nameof(DataRowTemplate), typeof(DataTemplate), typeof(TreeListView));

        public static readonly DependencyProperty DataRowTemplateSelectorProperty = DependencyProperty.Register(nameof(DataRowTemplateSelector), typeof(DataTemplateSelector), typeof(TreeListView));

        public DataTemplate DataRowTemplate { get => (DataTemplate)GetValue(DataRowTemplateProperty); set => SetValue(DataRowTemplateProperty, value); }

        public DataTemplateSelector DataRowTemplateSelector { get => (DataTemplateSelector)GetValue(DataRowTemplateSelectorProperty); set => SetValue(DataRowTemplateSelectorProperty, value); }

        public bool AllowDragDrop { get; set; }

        public bool AllowEditing { get; set; } = true;

        /// <summary>The item property that holds a row's key.</summary>
        public string KeyFieldName { get; set; }

        /// <summary>The item property that holds the key of a row's parent.</summary>
        public string ParentFieldName { get; set; }

        /// <summary>The control this view belongs to.</summary>
        public TreeListControl DataControl { get; internal set; }

        /// <summary>The root nodes, built from the control's items by KeyFieldName and ParentFieldName.</summary>
        public System.Collections.Generic.IList<TreeListNode> Nodes => TreeListNode.Build(DataControl?.ItemsSource as IEnumerable, KeyFieldName, ParentFieldName);
    }

    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(TreeListView), typeof(TreeListControl),
            new PropertyMetadata(null, (d, e) => { if (e.NewValue is TreeListView view) view.DataControl = (TreeListControl)d; }));

        public System.Collections.ObjectModel.ObservableCollection<TreeListColumn> Columns { get; } = new System.Collections.ObjectModel.ObservableCollection<TreeListColumn>();

        /// <summary>The nodes whose item is the selected item.</summary>
        public TreeListNode[] GetSelectedNodes()
        {
            var found = new System.Collections.Generic.List<TreeListNode>();
            var pending = new System.Collections.Generic.Stack<TreeListNode>(View?.Nodes ?? new TreeListNode[0]);
            while (pending.Count > 0)
            {
                var node = pending.Pop();
                if (SelectedItem != null && Equals(node.Content, SelectedItem))
                    found.Add(node);
                foreach (var child in node.Nodes)
                    pending.Push(child);
            }
            return found.ToArray();
        }

        public TreeListView View { get => (TreeListView)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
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
