// Stand-in for the DevExpress WPF grid's event data (DevExpress.Xpf.Grid ItemsSourceChangedEventArgs,
// CellValueChangedEventArgs): the old and new source of a grid, the row, column and values of an edited cell.
using System;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class ItemsSourceChangedEventArgs : EventArgs
    {
        public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource)
        {
            OldItemsSource = oldItemsSource;
            NewItemsSource = newItemsSource;
        }

        public object OldItemsSource { get; }

        public object NewItemsSource { get; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(object row, GridColumn column, object value, object oldValue)
        {
            Row = row;
            Column = column;
            Value = value;
            OldValue = oldValue;
        }

        public object Row { get; }

        public GridColumn Column { get; }

        public object Value { get; }

        public object OldValue { get; }

        /// <summary>The edited cell: the column's field name and the new value.</summary>
        public CellValue Cell => new CellValue(Column?.FieldName, Value);
    }

    public class CellValue
    {
        public CellValue(string property, object value)
        {
            Property = property;
            Value = value;
        }

        public string Property { get; }

        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
