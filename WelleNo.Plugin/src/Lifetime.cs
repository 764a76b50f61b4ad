/*
 * Two-member enum; Singleton is the zero value and therefore the default.
 */
namespace WelleNo.Plugin
{
    public enum Lifetime
    {
        Singleton,
        Transient
    }
}
