/*
 * Window that previews the XtraReport assigned to report. It runs the preview's print command
 * after the content renders and disposes the report when it closes.
 */
using DevExpress.Xpf.Core;
using System;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// LabelPreviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class LabelPreviewPage : ThemedWindow
    {
        public DevExpress.XtraReports.UI.XtraReport report { get; set; }

        public LabelPreviewPage()
        {
            InitializeComponent();
            Closed += (s, e) =>
            {
                if (report != null)
                    report.Dispose();
                // The document source is cleared after disposal, so the preview no longer refers
                // to the report.
                DocumentPreview.DocumentSource = null;
            };
        }

        private void ThemedWindow_ContentRendered(object sender, EventArgs e)
        {
            // If no report has been assigned, nothing is printed.
            if (report != null)
                DocumentPreview.PrintCommand.Execute(null);
        }
    }
}
