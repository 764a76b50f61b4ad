/*
 * Hosts the sampling progress window. A group checkbox click sends the clicked checkbox to the
 * view model's status command. Closing the window clears the shared current map and then the view
 * model.
 */
using DevExpress.Xpf.Grid;
using WelleNo.GaltaTec.Lib.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// SamplingProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class SamplingProgressView : DevExpress.Xpf.Core.ThemedWindow
    {

        public SamplingProgressView(SamplingProgressViewModel vm)
        {

            InitializeComponent();
            this.DataContext = vm;
        }
        /// <summary>
        /// The sender goes to the command as a CheckBox, and anything else arrives as null.
        /// </summary>
        private void GroupCheck_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SamplingProgressViewModel).ChangeCheckStatusCommand.Execute(sender as CheckBox);
        }

        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
            Utility.GlobalUI.ClearCurrentMap();
            (DataContext as SamplingProgressViewModel).Clear();
        }
    }
}
