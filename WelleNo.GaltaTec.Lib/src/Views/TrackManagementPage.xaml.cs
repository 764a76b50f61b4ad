/*
 * Opens the track management window with a view model built from the window itself and the
 * injected localization, document builder, project and user services. When the window closes it
 * disposes the three preview elements and then the view model.
 */
using ESRI.ArcGIS.Controls;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace WelleNo.GaltaTec.Lib.Views
{
    public partial class TrackManagementPage : DevExpress.Xpf.Core.ThemedWindow
    {
        public TrackManagementPage(ILocalization localization,
            IDocumentBuilder<GpxWordModel> word, IProjectManagement project, IUserManagement user)
        {
            this.InitializeComponent();
            this.DataContext = new TrackManagementViewModel(this, localization, word, project, user);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The view model is cast back from DataContext, so this relies on the constructor's
            // assignment staying in place.
            SamplingPointPreview.Dispose();
            TrackPointPreview.Dispose();
            TrackLinePreview.Dispose();
            ((TrackManagementViewModel)DataContext).Dispose();

        }
    }
}
