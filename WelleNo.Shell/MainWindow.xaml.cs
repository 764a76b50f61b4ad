using DevExpress.Xpf.Core;

namespace WelleNo.Shell
{
    /// <summary>
    /// The main window: an empty ribbon, dock layout manager and status bar that AppHost.Run fills
    /// from the layout in Configs.
    /// </summary>
    public partial class MainWindow : ThemedWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
