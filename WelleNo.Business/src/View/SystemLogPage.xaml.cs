/*
 * Code-behind for the system log page; it only loads its XAML components.
 */
using System.Windows;

namespace WelleNo.Business.View
{
    /// <summary>
    /// SystemLogPage.xaml 的交互逻辑
    /// </summary>
    public partial class SystemLogPage
    {
        public SystemLogPage()
        {
            InitializeComponent();
        }
    }
}
