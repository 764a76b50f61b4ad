/*
 * Shows an Ookii Vista-style folder browser and returns the chosen path, or null when the dialog
 * is cancelled.
 */
using Ookii.Dialogs.Wpf;
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.Utility
{
    internal class FolderPickerUtil
    {
        public static string PickFolder()
        {
            var dialog = new VistaFolderBrowserDialog();
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                return dialog.SelectedPath;
            }
            return null;
        }
    }
}
