// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF grid): the columns' shared part, which builds the WPF
// DataGrid column a grid shows (a combo box column for combo-box settings, a check box column for check
// settings, else a text column), and the cell data objects a cell editor's DataContext holds.
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    public class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(ColumnBase), new PropertyMetadata(null, Changed));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }

        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(ColumnBase), new PropertyMetadata(false, Changed));

        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }

        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(nameof(EditSettings), typeof(BaseEditSettings), typeof(ColumnBase), new PropertyMetadata(null, (d, e) =>
        {
            // The settings become the column's logical child, so their bindings see the grid's DataContext.
            var column = (ColumnBase)d;
            if (e.OldValue != null) column.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null) column.AddLogicalChild(e.NewValue);
            Changed(d, e);
        }));

        /// <summary>The editor a cell of the column is edited with.</summary>
        public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }

        protected override IEnumerator LogicalChildren => (EditSettings == null ? new object[0] : new object[] { EditSettings }).GetEnumerator();

        private DevExpress.Utils.DefaultBoolean allowEditing = DevExpress.Utils.DefaultBoolean.Default;

        /// <summary>Whether the column's cells may be edited (Default: as the view allows).</summary>
        public DevExpress.Utils.DefaultBoolean AllowEditing { get => allowEditing; set { allowEditing = value; Owner?.RefreshColumns(); } }

        private BindingBase binding;

        /// <summary>The binding of the column's cells to the row's item.</summary>
        public BindingBase Binding { get => binding; set { binding = value; Owner?.RefreshColumns(); } }

        /// <summary>The path a cell's value is read from: the field name, else the path of the column's binding.</summary>
        internal string ValuePath => string.IsNullOrEmpty(FieldName) ? (Binding as Binding)?.Path?.Path : FieldName;

        /// <summary>The header shown: the column's header, else its field name.</summary>
        public object HeaderCaption => (this as GridColumn)?.Header ?? (this as TreeListColumn)?.Header ?? FieldName;

        /// <summary>The grid that shows the column.</summary>
        internal GridControl Owner { get; set; }

        internal static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as ColumnBase)?.Owner?.RefreshColumns();

        /// <summary>
        /// The DataGrid column showing this column: cells bound to the field (a DataRowView's column by
        /// name), a check box for check settings or a bool field, read-only unless editing is allowed.
        /// </summary>
        internal DataGridColumn CreateColumn(bool viewAllowsEditing, bool dataRows, System.Type fieldType)
        {
            var binding = Binding ?? (string.IsNullOrEmpty(FieldName) ? null : new Binding(dataRows ? "[" + FieldName + "]" : FieldName));
            DataGridColumn column;
            if (EditSettings is ComboBoxEditSettings combo)
                column = new DataGridComboBoxColumn { SelectedItemBinding = binding, ItemsSource = combo.ItemsSource as IEnumerable ?? combo.Items };
            else if (EditSettings is CheckEditSettings || EditSettings == null && (fieldType == typeof(bool) || fieldType == typeof(bool?)))
                column = new DataGridCheckBoxColumn { Binding = binding };
            else
                column = new DataGridTextColumn { Binding = binding };
            column.Header = HeaderCaption;
            column.IsReadOnly = ReadOnly || (AllowEditing == DevExpress.Utils.DefaultBoolean.Default ? !viewAllowsEditing : AllowEditing == DevExpress.Utils.DefaultBoolean.False);
            return column;
        }

        /// <summary>A row's value of a field: a DataRowView's column, else the item's property path (a.b).</summary>
        internal static object GetFieldValue(object row, string field)
        {
            if (row is DataRowView view)
                return field != null && view.Row.Table.Columns.Contains(field) ? view[field] : null;
            foreach (var name in (field ?? "").Split('.'))
                row = name.Length == 0 ? null : TypeDescriptor.GetProperties(row ?? new object())[name]?.GetValue(row);
            return row;
        }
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
