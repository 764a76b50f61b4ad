/*
 * Code-behind for the log export dialog. The three-collection constructor builds an
 * ExportLogViewModel from the passed logs and closes the dialog on any bool message with the token
 * "ExportLog"; the parameterless one only loads XAML.
 */
using DevExpress.Mvvm;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace WelleNo.Business.View
{
    /// <summary>
    /// ExportLogPage.xaml 的交互逻辑
    /// </summary>
    public partial class ExportLogPage
    {
        public ExportLogPage()
        {
            InitializeComponent();
        }
        public ExportLogPage(ObservableCollection<LogInfoModel> logInfos, ObservableCollection<LogInfoModel> tempInfos, ObservableCollection<LogInfoModel> selectItems)
        {
            InitializeComponent();
            DataContext = new ExportLogViewModel(logInfos, tempInfos, selectItems);
            Messenger.Default.Register<bool>(this, "ExportLog", m =>
            {
                this.Close();
            });
        }
    }
}
