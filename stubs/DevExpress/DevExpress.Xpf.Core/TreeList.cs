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
    }

    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(TreeListView), typeof(TreeListControl));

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
