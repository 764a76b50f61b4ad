/*
 * Dialog that collects two names in Input and InputEn, which the two-argument constructor can
 * pre-fill; the button handler closes it only when both hold non-whitespace text, and otherwise
 * shows a localized prompt and stays open.
 */
using WelleNo.Plugin;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// ConfimTableName.xaml 的交互逻辑
    /// </summary>
    public partial class ConfimTableName 
    {

        public ConfimTableName()
        {
            InitializeComponent();
        
        }
        public ConfimTableName(string zhName,string enName)
        {
            InitializeComponent();
            this.Input.Text = zhName;
            this.InputEn.Text =enName;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
          
            // The checks run in order, so a blank Input is reported first and InputEn is not
            // checked until Input is filled.
            if (string.IsNullOrWhiteSpace(Input.Text))
            {
                MessageService.ShowMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseEnterDictionaryNameString"));
                return;
            }
            if (string.IsNullOrWhiteSpace(InputEn.Text))
            {
                MessageService.ShowMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseEnterEnglishNameString"));
                return;
            }
            Close();
        }
    }
}
