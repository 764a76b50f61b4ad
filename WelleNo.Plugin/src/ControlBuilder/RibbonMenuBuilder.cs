/*
 * Reports the type name "RibbonMenu" but creates a RibbonPage through AppControlBuilder<T>'s
 * creation fallbacks.
 */
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.ControlBuilder
{
    class RibbonMenuBuilder : AppControlBuilder<RibbonPage>
    {
        public RibbonMenuBuilder() : base(() => { return "RibbonMenu"; })
        {

        }
    }
}
