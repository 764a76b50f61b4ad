namespace System.Windows
{
    /// <summary>Test-only: the name of WPF's WindowCollection, the type of a field of 009's DefaultSqliteDbSourceExtension.</summary>
    public class WindowCollection
    {
    }
}
