// Stand-in for the DevExpress MVVM dialog services (DevExpress.Mvvm.UI OpenFileDialogService,
// FolderBrowserDialogService): they show the WPF file dialog and the WinForms folder dialog.
using DevExpress.Mvvm;

namespace DevExpress.Mvvm.UI
{
    public class OpenFileDialogService : IOpenFileDialogService
    {
        private string fileName;

        public string Title { get; set; }

        public string Filter { get; set; }

        public bool ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = Title, Filter = Filter ?? "" };
            var result = dialog.ShowDialog() == true;
            fileName = result ? dialog.FileName : null;
            return result;
        }

        public string GetFullFileName() => fileName;
    }

    public class FolderBrowserDialogService : IFolderBrowserDialogService
    {
        public string ResultPath { get; private set; }

        public bool ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                ResultPath = result ? dialog.SelectedPath : null;
                return result;
            }
        }
    }
}
