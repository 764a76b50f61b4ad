/*
 * Hosts the project management window and allows only one open instance, through a static flag
 * that the constructor sets and the Closed handler clears. The view model is refreshed on load and
 * cleared on close.
 */
using WelleNo.GaltaTec.Lib.ViewModels;
using System;

namespace WelleNo.GaltaTec.Lib.Views
{
	/// <summary>
	/// ProjectManagementPage.xaml 的交互逻辑
	/// </summary>
	public partial class ProjectManagementPage : DevExpress.Xpf.Core.ThemedWindow
    {
        /// <summary>
        /// Shared by every instance, so constructing a second window before the first closes
        /// throws.
        /// </summary>
        private static bool loaded = false;

        public ProjectManagementPage(ProjectManagementViewModel vm)
        {
            if (loaded == true) {
                throw new InvalidOperationException("已经打开了一个项目管理窗口");
            }

            loaded = true;
            this.InitializeComponent();
            DataContext = vm;

            this.Loaded += (s, e) => {
                (DataContext as ProjectManagementViewModel).Reflesh();
            };

            this.Closed += (s, e) =>
            {
                (DataContext as ProjectManagementViewModel).Clear();
                loaded = false;
            };

        }
    }
}
