/*
 * A window whose only logic binds the given DatabaseMergeViewModel as its DataContext.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DatabaseMergePage.xaml 的交互逻辑
    /// </summary>
    public partial class DatabaseMergePage : ThemedWindow
    {
        public DatabaseMergePage(DatabaseMergeViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
