/*
 * Code-behind for the window that adds or edits a data source. Each constructor gives it a new
 * AddDataSourceViewModel as DataContext and closes it when a bool message with the token
 * "AddDataSource" arrives.
 */
using DevExpress.Mvvm;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;
using WelleNo.DbModels;

namespace WelleNo.Business.View
{
    /// <summary>
    /// AddDataSource.xaml 的交互逻辑
    /// </summary>
    public partial class AddDataSource
    {
        /// <summary>
        /// 添加数据源
        /// </summary>
        public AddDataSource()
        {
            InitializeComponent();
            DataContext = new AddDataSourceViewModel();
            // The bool that is sent is never read, so any message under this token closes the
            // window.
            Messenger.Default.Register<bool>(this, "AddDataSource", m =>
            {
                this.Close();
            });
        }

        /// <summary>
        /// 编辑数据源
        /// </summary>
        public AddDataSource(DataSourceModel model, SysDatasource data)
        {
            InitializeComponent();
            Title = "编辑数据源";
            DataContext = new AddDataSourceViewModel(model, data);
            Messenger.Default.Register<bool>(this, "AddDataSource", m =>
            {
                this.Close();
            });
        }
    }
}
