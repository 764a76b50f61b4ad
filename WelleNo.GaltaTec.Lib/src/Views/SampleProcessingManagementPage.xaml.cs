/*
 * Hosts the sample processing management window and only binds the given view model. Its
 * constructor carries an Obsolete attribute, so any caller gets a warning.
 */
using WelleNo.GaltaTec.Lib.ViewModels;
using System;

namespace WelleNo.GaltaTec.Lib.Views
{
	/// <summary>
	/// SampleProcessingManagementPage.xaml 的交互逻辑
	/// </summary>
	public partial class SampleProcessingManagementPage : DevExpress.Xpf.Core.ThemedWindow
    {
        [Obsolete("该模块迁移至WEB端")]
        public SampleProcessingManagementPage(SampleProcessingManagementViewModel vm)
        {
            this.InitializeComponent();
            DataContext = vm;
        }
    }
}
