// Stand-in for the DevExpress WPF grid's editor event data (DevExpress.Xpf.Grid ShowingEditorEventArgs):
// the row and column of the cell whose editor is about to open, and whether to refuse it.
using System.ComponentModel;

namespace DevExpress.Xpf.Grid
{
    public class ShowingEditorEventArgs : CancelEventArgs
    {
        public ShowingEditorEventArgs(int rowHandle, ColumnBase column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }

        public ColumnBase Column { get; }

        public object Value { get; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);
}
