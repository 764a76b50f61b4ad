// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF grid): the cell data objects a cell editor's
// DataContext holds.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(ColumnBase));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }

        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(ColumnBase));

        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
    }

    public class GridColumnData : DependencyObject
    {
        public ColumnBase Column { get; set; }

        public object Value { get; set; }
    }

    public class GridCellData : GridColumnData
    {
        public object RowData { get; set; }

        public object Row { get; set; }
    }

    public class EditGridCellData : GridCellData
    {
    }
}
