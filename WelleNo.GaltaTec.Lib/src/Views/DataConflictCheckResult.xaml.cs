/*
 * A window that shows a caller-supplied collection in a grid.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataConflictCheckResult.xaml 的交互逻辑
    /// </summary>
    public partial class DataConflictCheckResult : ThemedWindow
    {
        public DataConflictCheckResult(object list)
        {
            InitializeComponent();
            // The parameter is typed as object and bound unchanged, so any enumerable the grid
            // accepts can be passed.
            GridControl.ItemsSource = list;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes ShowDialog return true for this close path.
            this.DialogResult = true;
            Close();
        }
    }
}
