/*
 * Code-behind for the data source registration page, which gets a new RegisterDataSourceViewModel
 * as its DataContext after its XAML loads.
 */
using System.Windows.Controls;
using System.Windows;
using WelleNo.Business.ViewModel;
using System.Data.SQLite;

namespace WelleNo.Business.View
{
    /// <summary>
    /// RegisterDataSource.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterDataSource
    {
        public RegisterDataSource()
        {
            InitializeComponent();
            DataContext = new RegisterDataSourceViewModel();
        }
    }
}
