/*
 * A window that hands itself and parts of its grid to a DataDictionaryViewModel, which drives the
 * data.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Data;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataDictionaryPage.xaml 的交互逻辑
    /// </summary>
    public partial class DataDictionaryPage : ThemedWindow
    {
        public DataDictionaryPage(DataDictionaryViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
            // The page reference is set before initdata runs. HeadProperty and gridColumn are
            // assigned only afterwards, so initdata runs before the view model holds either of
            // them.
            vm.page = this;
            vm.initdata();
            vm.HeadProperty = System.Windows.Controls.DataGridColumn.HeaderProperty;
            vm.gridColumn = this.IsMainGridColumn;
        }
        private void DBTableView_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }
        private void DBTableView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
           
        }
    }
}
