// Stand-in for the DevExpress MVVM save-file dialog service (DevExpress.Mvvm.UI SaveFileDialogService):
// it shows the WPF save-file dialog.
namespace DevExpress.Mvvm.UI
{
    public class SaveFileDialogService
    {
        private string fileName;

        public string Title { get; set; }

        public string Filter { get; set; }

        public bool ShowDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Title = Title, Filter = Filter ?? "" };
            var result = dialog.ShowDialog() == true;
            fileName = result ? dialog.FileName : null;
            return result;
        }

        public string GetFullFileName() => fileName;
    }
}
