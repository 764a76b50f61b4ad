/*
 * A window for one data exchange task, built around the shared exchange view model.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataExchangeTaskPage.xaml 的交互逻辑
    /// </summary>
    public partial class DataExchangeTaskPage : ThemedWindow
    {
        public DataExchangeTaskPage(DataExchangeViewModel vm, DataExchange model = null)
        {
            InitializeComponent();

            // Each window gets its own DataExchangeTaskViewModel. The model defaults to null when
            // no existing task is passed.
            this.DataContext = new DataExchangeTaskViewModel(vm, model);
        }

        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
        }
    }
}
