/*
 * Delegate shapes that AppControlBuilder takes for naming, creating and configuring a control; the
 * generic forms are covariant or contravariant in T.
 */
namespace WelleNo.Plugin.ControlBuilder
{
    public delegate object RequestControlDelegate();

    public delegate T RequestControlDelegate<out T>();

    public delegate string RequestControlTypeDelegate();

    public delegate bool SetControlPropertyDelegate(object control, string propertyName, string propertyValue);

    public delegate bool SetControlPropertyDelegate<in T>(T control, string propertyName, string propertyValue) where T : class;
}
