namespace System.Windows
{
    /// <summary>Test-only: the name of WPF's Window, which view-model commands take and close.</summary>
    public class Window
    {
        public void Close()
        {
        }
    }
}
