// Stand-in for the DevExpress MVVM dialog service interfaces (DevExpress.Mvvm IOpenFileDialogService,
// IFolderBrowserDialogService); the services that show the dialogs are in the Xpf.Core stand-in.
namespace DevExpress.Mvvm
{
    public interface IOpenFileDialogService
    {
        string Title { get; set; }

        string Filter { get; set; }

        bool ShowDialog();

        string GetFullFileName();
    }

    public interface IFolderBrowserDialogService
    {
        string ResultPath { get; }

        bool ShowDialog();
    }
}
