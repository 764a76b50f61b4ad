/*
 * Code-behind for the role inheritance page; it only loads its XAML components.
 */
using System.Windows.Controls;
using System.Windows;

namespace WelleNo.Business.View
{
    /// <summary>
    /// RoleInheritPage.xaml 的交互逻辑
    /// </summary>
    public partial class RoleInheritPage
    {
        public RoleInheritPage()
        {
            InitializeComponent();
        }
    }
}
