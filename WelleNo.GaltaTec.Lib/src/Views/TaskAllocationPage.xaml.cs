/*
 * Hosts the task allocation view for a view model that gets a back-reference to the window before
 * its initial() runs. On close it disposes four named child elements once and clears the selection
 * on the shared map control.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ESRI.ArcGIS.Carto;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    public partial class TaskAllocationPage : DevExpress.Xpf.Core.ThemedWindow
    {
        private bool ifDispose = true;
        public TaskAllocationPage(TaskAllocationViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
            vm.page = this;
            vm.initial();
            this.Closing += (s, e) =>
            {

            };

        }
        void ThemedWindow_Closed(object sender, EventArgs e)
        {
            if (ifDispose)
            {
                NoDistribution.Dispose();
                loadingDistribution.Dispose();
                EdDistribution.Dispose();
                Abandoned.Dispose();
            }

            // Set after the first close so the disposal above never runs twice.
            ifDispose = false;
            GlobalUI.MapControlPage.MapControl.Map.ClearSelection();
        }
    }
}
