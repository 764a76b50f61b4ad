// Stand-in for the DevExpress WPF data grid (DevExpress.Xpf.Grid GridControl, GridColumn): a plain control
// that keeps its items, selection and columns; no rows are drawn.
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class GridColumn : ColumnBase
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridColumn));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(GridColumn), new PropertyMetadata(true));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
    }

    public class GridControl : DataControlBase
    {
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
    }
}
