/*
 * Binds MutualInspectionViewModel to the window, gives the view model a reference to it and loads
 * its data, allowing only one open instance at a time.
 */
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// MutualInspectionPage.xaml 的交互逻辑
    /// </summary>
    public partial class MutualInspectionPage
    {
        /// <summary>
        /// Shared by all instances: set on construction and cleared when the window closes, so a
        /// second construction while one is open throws.
        /// </summary>
        static bool loaded = false;
        public MutualInspectionPage(MutualInspectionViewModel Vm)
        {
            if (loaded)
            {
                throw new System.InvalidOperationException("只能打开一个任务互检窗口");

            }
            loaded = true;
            InitializeComponent();
            this.DataContext = Vm;
            Vm.page = this;
            Vm.initData();
            this.Closing += (s, e) =>
            {
                loaded = false;
            };
        }

    }
}
