/*
 * Enumerates the selectable theme names. With no explicit values, members count up from 0 in
 * declaration order, so LightGray is 0, VS2017Light is 15 and Default is 50. Inserting a member
 * shifts every later value, which matters wherever the numbers, rather than the names, are stored.
 */
namespace WelleNo.Plugin
{
    /// <summary>
    /// 默认主题
    /// </summary>
    public enum DefaultTheme
    {
        LightGray,
        DeepBlue,
        Office2007Blue,
        Office2007Black,
        Office2007Silver,
        Seven,
        VS2010,
        DXStyle,
        Office2010Black,
        Office2010Blue,
        Office2010Silver,
        MetropolisDark,
        TouchlineDark,
        HybridApp,
        Base,
        VS2017Light,
        VS2017Dark,
        VS2017Blue,
        MetropolisLight,
        Office2013,
        Office2013LightGray,
        Office2013DarkGray,
        Office2013Touch,
        Office2013LightGrayTouch,
        Office2013DarkGrayTouch,
        Office2016White,
        Office2016Black,
        Office2016Colorful,
        Office2016WhiteTouch,
        Office2016BlackTouch,
        Office2016ColorfulTouch,
        Office2016WhiteSE,
        Office2016DarkGraySE,
        Office2016BlackSE,
        Office2016ColorfulSE,
        Office2016WhiteSETouch,
        Office2016DarkGraySETouch,
        Office2016ColorfulSETouch,
        Office2016BlackSETouch,
        Office2019White,
        Office2019DarkGray,
        Office2019Black,
        Office2019Colorful,
        Office2019HighContrast,
        Office2019WhiteTouch,
        Office2019DarkGrayTouch,
        Office2019ColorfulTouch,
        Office2019HighContrastTouch,
        Office2019BlackTouch,
        VisualStudio2013Light,
        /// <summary>
        /// Declared last, so default(DefaultTheme) is LightGray, not this member.
        /// </summary>
        Default
    }
}
