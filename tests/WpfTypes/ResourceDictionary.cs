namespace System.Windows
{
    /// <summary>Test-only: the name of WPF's ResourceDictionary, which ILocalization's members name.</summary>
    public class ResourceDictionary
    {
    }
}
