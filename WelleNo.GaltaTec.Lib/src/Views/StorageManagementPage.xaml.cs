/*
 * Hosts the storage management window and binds the given view model. It removes every grid column
 * when the grid's items source becomes null, so no old columns are left for the next source.
 */
using DevExpress.Xpf.Grid;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using System.Windows;
using System.Windows.Controls;

using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// StorageManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class StorageManagementPage : DevExpress.Xpf.Core.ThemedWindow
    {
        public StorageManagementPage(StorageManagementViewModel vm) 
        {
            this.InitializeComponent();
            DataContext = vm;
        }
       



        /// <summary>
        /// 数据源清空时移除所有列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridControl_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e) 
        {
            // Only a null source clears the columns; an empty collection keeps them.
            if (e.NewItemsSource == null)
            {

                (sender as GridControl).Columns.Clear();

            }
        }








    }
}
