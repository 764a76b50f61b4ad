// Stand-in for DevExpress.Utils.DefaultBoolean (DevExpress common library): a three-state switch whose
// Default leaves the choice to the owner.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
