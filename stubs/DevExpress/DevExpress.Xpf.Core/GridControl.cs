// Stand-in for the DevExpress WPF data grid (DevExpress.Xpf.Grid GridControl, GridColumn, TableView): a WPF
// DataGrid, shown inside the grid's view, shows the rows of ItemsSource (a DataTable through its default
// view) with one column per visible GridColumn in VisibleIndex order, or columns generated from the rows'
// fields (AutoGenerateColumns AddNew). The user's selection comes back through SelectedItem, SelectedItems,
// CurrentItem and FocusedRowHandle and raises SelectionChanged; code that sets them moves the selection.
// Where editing is allowed, a cell edit raises ShowingEditor (which may refuse it) and CellValueChanged.
// A right click on a column header raises ShowGridMenu and opens its items as a context menu, each item's
// DataContext the column's menu info. Grouping, the group panel and format conditions are not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Xpf.Grid
{
    public class GridColumn : ColumnBase
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridColumn), new PropertyMetadata(null, Changed));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(GridColumn), new PropertyMetadata(true, Changed));

        public static readonly DependencyProperty VisibleIndexProperty = DependencyProperty.Register(nameof(VisibleIndex), typeof(int), typeof(GridColumn), new PropertyMetadata(-1, Changed));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }

        /// <summary>The column's place among the shown columns; -1 keeps its place in Columns.</summary>
        public int VisibleIndex { get => (int)GetValue(VisibleIndexProperty); set => SetValue(VisibleIndexProperty, value); }
    }

    /// <summary>A grid's columns, looked up by field name.</summary>
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn GetColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    public class GridControl : DataControlBase
    {
        /// <summary>The WPF grid that shows the rows; it sits inside the view.</summary>
        internal readonly DataGrid DataGrid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false, SelectionMode = DataGridSelectionMode.Single };

        private readonly List<GridColumn> attached = new List<GridColumn>();

        private readonly Dictionary<DataGridColumn, GridColumn> shown = new Dictionary<DataGridColumn, GridColumn>();

        private bool syncing;

        private object editedValue;

        public GridControl()
        {
            Columns.CollectionChanged += (s, e) =>
            {
                // Columns are logical children, so their bindings (and their settings') see the grid's DataContext.
                foreach (var column in attached.Except(Columns).ToList()) { RemoveLogicalChild(column); column.Owner = null; attached.Remove(column); }
                foreach (var column in Columns.Except(attached).ToList()) { AddLogicalChild(column); column.Owner = this; attached.Add(column); }
                RefreshColumns();
            };
            DataGrid.SelectionChanged += (s, e) => { if (e.OriginalSource == DataGrid && !syncing) PullSelection(); };
            DataGrid.BeginningEdit += (s, e) =>
            {
                var column = shown[e.Column];
                var args = new ShowingEditorEventArgs(DataGrid.Items.IndexOf(e.Row.Item), column, ColumnBase.GetFieldValue(e.Row.Item, column.ValuePath));
                (View as TableView)?.RaiseShowingEditor(args);
                e.Cancel = args.Cancel;
                editedValue = args.Value;
            };
            DataGrid.CellEditEnding += (s, e) =>
            {
                if (e.EditAction != DataGridEditAction.Commit) return;
                var column = shown[e.Column];
                var row = e.Row.Item;
                var oldValue = editedValue;
                // The cell's binding writes the value after this event, so it is read once the edit is done.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var value = ColumnBase.GetFieldValue(row, column.ValuePath);
                    if (!Equals(value, oldValue)) (View as TableView)?.RaiseCellValueChanged(new CellValueChangedEventArgs(row, column, value, oldValue));
                }), DispatcherPriority.Background);
            };
            DataGrid.PreviewMouseRightButtonUp += (s, e) => ShowColumnMenu(e);
            SelectedItems = new ObservableCollection<object>();
            View = new TableView();
        }

        /// <summary>On a column header: the view's ShowGridMenu, then its menu and customization items as a context menu.</summary>
        private void ShowColumnMenu(System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            while (element != null && !(element is System.Windows.Controls.Primitives.DataGridColumnHeader))
                element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            var header = element as System.Windows.Controls.Primitives.DataGridColumnHeader;
            if (header?.Column == null || !shown.TryGetValue(header.Column, out var column) || !(View is TableView view)) return;
            var args = new GridMenuEventArgs { MenuType = GridMenuType.Column, MenuInfo = new GridColumnMenuInfo { Column = column } };
            view.RaiseShowGridMenu(args);
            var menu = new ContextMenu { PlacementTarget = header };
            foreach (var item in args.MenuInfo.Menu.Items.Concat(args.Customizations).OfType<DevExpress.Xpf.Bars.BarItem>())
            {
                item.DataContext = args.MenuInfo;
                menu.Items.Add(item.CreateMenuLink());
            }
            if (menu.Items.Count == 0) return;
            menu.IsOpen = true;
            e.Handled = true;
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        /// <summary>The view and the columns, so that a DataContext set later reaches the columns too.</summary>
        protected override IEnumerator LogicalChildren => new[] { Content }.Concat(Columns).Where(p => p != null).GetEnumerator();

        /// <summary>The view shows the grid's rows; it is the grid's content, so its Parent is the grid.</summary>
        public DataViewBase View
        {
            get => Content as DataViewBase;
            set
            {
                if (View != null) { View.Content = null; View.Grid = null; }
                Content = value;
                if (value != null) { value.Grid = this; value.Content = DataGrid; }
                RefreshColumns();
            }
        }

        private MultiSelectMode selectionMode;

        /// <summary>None selects one row; the other modes select several.</summary>
        public MultiSelectMode SelectionMode
        {
            get => selectionMode;
            set { selectionMode = value; DataGrid.SelectionMode = value == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
        }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; } = AutoGenerateColumnsMode.None;

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(GridControl),
            new PropertyMetadata(null, (d, e) => ((GridControl)d).OnSelectedItemsChanged(e.OldValue as INotifyCollectionChanged, e.NewValue as INotifyCollectionChanged)));

        /// <summary>The selected rows; a bound list is filled by the grid, and rows the code adds to it are selected.</summary>
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }

        /// <summary>The rows in the order shown.</summary>
        public IList VisibleItems => DataGrid.Items.Cast<object>().ToList();

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < DataGrid.Items.Count ? DataGrid.Items[rowHandle] : null;

        /// <summary>The row at a place of the source list, whatever the order shown.</summary>
        public object GetRowByListIndex(int listSourceRowIndex) => DataGrid.ItemsSource is IList list && listSourceRowIndex >= 0 && listSourceRowIndex < list.Count ? list[listSourceRowIndex] : null;

        public int VisibleRowCount => DataGrid.Items.Count;

        /// <summary>The focused row.</summary>
        public object CurrentItem { get => DataGrid.CurrentItem; set => DataGrid.CurrentItem = value; }

        public void SelectItem(int rowHandle)
        {
            var row = GetRow(rowHandle);
            if (row == null) return;
            if (DataGrid.SelectionMode == DataGridSelectionMode.Extended) DataGrid.SelectedItems.Add(row);
            else DataGrid.SelectedItem = row;
        }

        public void SelectAll()
        {
            if (DataGrid.SelectionMode == DataGridSelectionMode.Extended) DataGrid.SelectAll();
        }

        public void UnselectAll() => DataGrid.UnselectAll();

        public event RoutedEventHandler AutoGeneratedColumns;

        public event GridSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The rows come from the new source (the grid's own SelectedItems as the rows selected now, since the
        /// selection refills that list); AddNew first adds a column for each field no column shows.
        /// </summary>
        internal override void OnItemsSourceChanged(object newValue)
        {
            DataGrid.ItemsSource = newValue is DataTable table ? table.DefaultView : newValue is IList own && own == SelectedItems ? own.Cast<object>().ToList() : newValue as IEnumerable;
            RefreshColumns();
            if (AutoGenerateColumns != AutoGenerateColumnsMode.AddNew || DataGrid.ItemsSource == null) return;
            foreach (var field in FieldTypes(DataGrid.ItemsSource).Keys.Where(f => Columns.GetColumnByFieldName(f) == null).ToList())
                Columns.Add(new GridColumn { FieldName = field });
            AutoGeneratedColumns?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>A DataView's columns, else the browsable properties of the items' type (the list's element type, else the first item's), by name.</summary>
        private static Dictionary<string, Type> FieldTypes(IEnumerable source)
        {
            if (source is DataView view) return view.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => c.DataType);
            var type = source.GetType().GetInterfaces().Concat(new[] { source.GetType() })
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (type == null || type == typeof(object)) type = source.Cast<object>().FirstOrDefault()?.GetType();
            var fields = new Dictionary<string, Type>();
            if (type != null)
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
                    if (property.IsBrowsable && !fields.ContainsKey(property.Name)) fields.Add(property.Name, property.PropertyType);
            return fields;
        }

        internal override void OnSelectedItemChanged(object newValue)
        {
            if (!syncing) DataGrid.SelectedItem = newValue;
        }

        /// <summary>The DataGrid's columns again from the visible columns, in VisibleIndex order.</summary>
        internal void RefreshColumns()
        {
            DataGrid.Columns.Clear();
            shown.Clear();
            var columns = Columns.Where(c => c.Visible && c.VisibleIndex < 0).ToList();
            foreach (var column in Columns.Where(c => c.Visible && c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
                columns.Insert(Math.Min(column.VisibleIndex, columns.Count), column);
            var source = DataGrid.ItemsSource;
            var fields = source == null ? new Dictionary<string, Type>() : FieldTypes(source);
            foreach (var column in columns)
            {
                fields.TryGetValue(column.ValuePath ?? "", out var fieldType);
                var gridColumn = column.CreateColumn(View?.AllowEditing ?? true, source is DataView, fieldType);
                shown[gridColumn] = column;
                DataGrid.Columns.Add(gridColumn);
            }
        }

        internal DataGridColumn ShownColumn(ColumnBase column) => shown.FirstOrDefault(p => p.Value == column).Key;

        private void OnSelectedItemsChanged(INotifyCollectionChanged oldList, INotifyCollectionChanged newList)
        {
            if (oldList != null) oldList.CollectionChanged -= SelectedItemsCollectionChanged;
            if (newList != null) newList.CollectionChanged += SelectedItemsCollectionChanged;
            PushSelection();
        }

        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => PushSelection();

        /// <summary>The rows in SelectedItems become the DataGrid's selection.</summary>
        private void PushSelection()
        {
            if (syncing) return;
            syncing = true;
            var rows = (SelectedItems ?? new object[0]).Cast<object>().Where(DataGrid.Items.Contains).ToList();
            if (DataGrid.SelectionMode == DataGridSelectionMode.Extended)
            {
                DataGrid.SelectedItems.Clear();
                rows.ForEach(p => DataGrid.SelectedItems.Add(p));
            }
            else DataGrid.SelectedItem = rows.FirstOrDefault();
            syncing = false;
            PullSelection();
        }

        /// <summary>The DataGrid's selection goes to SelectedItems and SelectedItem, then SelectionChanged is raised.</summary>
        private void PullSelection()
        {
            syncing = true;
            var list = SelectedItems;
            if (list != null && !list.Cast<object>().SequenceEqual(DataGrid.SelectedItems.Cast<object>()))
            {
                list.Clear();
                foreach (var row in DataGrid.SelectedItems) list.Add(row);
            }
            SetCurrentValue(SelectedItemProperty, DataGrid.SelectedItem);
            syncing = false;
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }
    }

    public enum MultiSelectMode { None, Row, Cell, MultipleRow }

    public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }

    public enum GridMenuType { Column, RowCell, GroupPanel, TotalSummary, GroupSummary, FixedTotalSummary }

    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    /// <summary>A view of a grid: it shows the grid's DataGrid, and holds the focused row and whether cells may be edited.</summary>
    public class DataViewBase : ContentControl
    {
        public GridControl Grid { get; internal set; }

        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(DataViewBase),
            new PropertyMetadata(true, (d, e) => ((DataViewBase)d).Grid?.RefreshColumns()));

        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }

        /// <summary>The index of the focused row among the rows shown; setting it focuses that row.</summary>
        public int FocusedRowHandle
        {
            get => Grid?.DataGrid.Items.IndexOf(Grid.CurrentItem) ?? -1;
            set { if (Grid != null) Grid.CurrentItem = Grid.GetRow(value); }
        }

        /// <summary>A row handle or a row object is scrolled into view.</summary>
        public void ScrollIntoView(object rowOrHandle)
        {
            var row = rowOrHandle is int handle ? Grid?.GetRow(handle) : rowOrHandle;
            if (row != null && Grid != null) Grid.DataGrid.ScrollIntoView(row);
        }

        /// <summary>The cell shown for a row and column, or null where none is drawn.</summary>
        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, ColumnBase column)
        {
            var row = Grid?.GetRow(rowHandle);
            var gridColumn = column == null ? null : Grid?.ShownColumn(column);
            return row == null || gridColumn == null ? null : gridColumn.GetCellContent(row)?.Parent as FrameworkElement;
        }
    }

    public class TableView : DataViewBase
    {
        public bool ShowGroupPanel { get; set; } = true;

        public event GridMenuEventHandler ShowGridMenu;

        public event CellValueChangedEventHandler CellValueChanged;

        public event ShowingEditorEventHandler ShowingEditor;

        internal void RaiseShowGridMenu(GridMenuEventArgs e) => ShowGridMenu?.Invoke(this, e);

        internal void RaiseShowingEditor(ShowingEditorEventArgs e) => ShowingEditor?.Invoke(this, e);

        internal void RaiseCellValueChanged(CellValueChangedEventArgs e) => CellValueChanged?.Invoke(this, e);

        public System.Collections.ObjectModel.ObservableCollection<FormatCondition> FormatConditions { get; } = new System.Collections.ObjectModel.ObservableCollection<FormatCondition>();
    }

    /// <summary>A conditional format of a grid: the expression and the format's name, kept as set.</summary>
    public class FormatCondition : DependencyObject
    {
        public string Expression { get; set; }

        public string FieldName { get; set; }

        public string PredefinedFormatName { get; set; }
    }

    public class GridMenuInfo
    {
        public DevExpress.Xpf.Bars.BarSubItem Menu { get; } = new DevExpress.Xpf.Bars.BarSubItem();
    }

    public class GridColumnMenuInfo : GridMenuInfo
    {
        public ColumnBase Column { get; set; }
    }

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuType MenuType { get; set; }

        public GridMenuInfo MenuInfo { get; set; } = new GridMenuInfo();

        public DevExpress.Xpf.Bars.BarItemCollection Customizations { get; } = new DevExpress.Xpf.Bars.BarItemCollection();
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);
}
