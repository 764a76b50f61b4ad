/*
 * Shows the data source registration view and creates its own view model once the XAML content is
 * built.
 */
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Plugin;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// RegisterDataSource.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterDataSource 
    {
        public RegisterDataSource()
        {
            this.InitializeComponent();
            DataContext = new RegisterDataSourceViewModel();
        }
    }
}
