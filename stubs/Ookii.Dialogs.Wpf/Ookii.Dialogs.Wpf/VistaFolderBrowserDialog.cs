// Stands in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog: a folder picker, here on the WinForms
// FolderBrowserDialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        /// <summary>
        /// The folder chosen, or the one to start in.
        /// </summary>
        public string SelectedPath { get; set; }

        /// <summary>
        /// Shows the picker; true when a folder was chosen, false when cancelled.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath ?? "" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
