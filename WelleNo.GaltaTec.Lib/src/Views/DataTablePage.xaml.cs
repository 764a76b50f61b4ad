/*
 * Window that shows one grid tab per DataTable: the constructor calls NewTab once for each of the
 * first TabCount header and table pairs, and NewTab appends a tab holding a GridControl that
 * generates its columns from the data.
 */
using DevExpress.Xpf.Grid;
using WelleNo.GaltaTec.Lib.DbModels;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataTablePage.xaml 的交互逻辑
    /// </summary>
    public partial class DataTablePage 
    {
        public DataTablePage(int TabCount, string[] header, DataTable[] itemsSource)
        {
            InitializeComponent();
           // Both arrays need at least TabCount entries, or indexing throws.
           for (int i = 0; i < TabCount; i++)
            {
                NewTab(header[i], itemsSource[i]);
            }
        }
        public void NewTab(string header, object itemsSource)
        {
            // The count read before adding is the index of the appended tab; with two tabs
            // present, the new one is Items[2].
            var requiredIndex = DataTableDXTabControl.Items.Count;
            this.DataTableDXTabControl.AddNewTabItem();

            var page = DataTableDXTabControl.Items[requiredIndex] as DevExpress.Xpf.Core.DXTabItem;
            var gridControl = new GridControl { AutoGenerateColumns = AutoGenerateColumnsMode.AddNew, ItemsSource = itemsSource };
            var tableView = new TableView()
            {
                ShowGroupPanel = false,
            };
            gridControl.View = tableView;
            page.Content = gridControl;
            page.Header = header;
        }
    }
}
