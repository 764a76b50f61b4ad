/*
 * Code-behind for the privilege management page that runs the view model's search command with the
 * box text when Return is released.
 */
using DevExpress.Mvvm;
using WelleNo.Business.ViewModel;

namespace WelleNo.Business.View
{
    /// <summary>
    /// PrivilegeManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class PrivilegeManagementPage
    {
        public PrivilegeManagementPage()
        {
            InitializeComponent();

            // Passing true makes the handler run even for key events the text box already marked
            // handled.
            TextBoxSearch.AddHandler(KeyUpEvent, (System.Windows.Input.KeyEventHandler)((s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    ((PrivilegeManagementViewModel)DataContext).SearchCommand.Execute(TextBoxSearch.Text);
                }
            }), true);
        }
    }
}
