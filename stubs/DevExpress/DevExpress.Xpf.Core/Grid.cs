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

        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(nameof(EditSettings), typeof(DevExpress.Xpf.Editors.Settings.BaseEditSettings), typeof(ColumnBase));

        /// <summary>The editor a cell of the column is edited with.</summary>
        public DevExpress.Xpf.Editors.Settings.BaseEditSettings EditSettings { get => (DevExpress.Xpf.Editors.Settings.BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }

        public DevExpress.Utils.DefaultBoolean AllowEditing { get; set; } = DevExpress.Utils.DefaultBoolean.Default;

        /// <summary>The binding of the column's cells to the row's item.</summary>
        public System.Windows.Data.BindingBase Binding { get; set; }

        /// <summary>The header shown: the column's header, else its field name.</summary>
        public object HeaderCaption => (this as GridColumn)?.Header ?? FieldName;
    }

    /// <summary>The header property shared by grid columns.</summary>
    public static class BaseColumn
    {
        public static DependencyProperty HeaderProperty => GridColumn.HeaderProperty;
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
