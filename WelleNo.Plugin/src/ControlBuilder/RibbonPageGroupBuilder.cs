/*
 * Reports "RibbonPageGroup" and creates RibbonPageGroup instances through AppControlBuilder<T>'s
 * creation fallbacks.
 */
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.ControlBuilder
{
    class RibbonPageGroupBuilder : AppControlBuilder<RibbonPageGroup>
    {
        public RibbonPageGroupBuilder() : base(() => { return "RibbonPageGroup"; })
        {

        }
    }
}
