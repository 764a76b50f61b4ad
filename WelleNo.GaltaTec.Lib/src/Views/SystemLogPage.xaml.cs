/*
 * Shows the system log window; it only builds its XAML content and sets no data context of its
 * own.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// SystemLogPage.xaml 的交互逻辑
    /// </summary>
    public partial class SystemLogPage : DevExpress.Xpf.Core.ThemedWindow
    {





        public SystemLogPage()
        {


            InitializeComponent();

        }









    }
}
