/*
 * Shows the startup screen with the busy cursor while it is displayed and restores the arrow
 * cursor once it is unloaded.
 */
using System.Windows;
using System.Windows.Input;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// StartupPage.xaml 的交互逻辑
    /// </summary>
    public partial class StartupPage
    { 
        public StartupPage()
        {
            this.InitializeComponent();
            this.Cursor = Cursors.AppStarting;
            Unloaded += (s, e) => { 
                this.Cursor = Cursors.Arrow;
            };



        }
    }
}
