// Stand-in for DevExpress.Xpf.Core (DevExpress WPF controls): ThemedWindow (a WPF window), themes and the theme manager.
// No theming is applied; themes are plain named values that windows carry.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
    }

    public class Theme
    {
        public Theme(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The new theme only carries the palette and base theme names joined by a semicolon;
        /// unlike DevExpress, the palette's colors reach no resources.
        /// </summary>
        public static Theme CreateTheme(ThemePalette palette, Theme baseTheme)
        {
            return new Theme(palette.Name + ";" + baseTheme.Name);
        }

        /// <summary>
        /// Does nothing in this stub, unlike DevExpress, which adds the theme to its registered
        /// themes so it can be found and applied.
        /// </summary>
        public static void RegisterTheme(Theme theme)
        {
        }

        public override string ToString() => Name;

        public static readonly Theme LightGray = new Theme(nameof(LightGray));
        public static readonly Theme DeepBlue = new Theme(nameof(DeepBlue));
        public static readonly Theme Office2007Blue = new Theme(nameof(Office2007Blue));
        public static readonly Theme Office2007Black = new Theme(nameof(Office2007Black));
        public static readonly Theme Office2007Silver = new Theme(nameof(Office2007Silver));
        public static readonly Theme Seven = new Theme(nameof(Seven));
        public static readonly Theme VS2010 = new Theme(nameof(VS2010));
        public static readonly Theme DXStyle = new Theme(nameof(DXStyle));
        public static readonly Theme Office2010Black = new Theme(nameof(Office2010Black));
        public static readonly Theme Office2010Blue = new Theme(nameof(Office2010Blue));
        public static readonly Theme Office2010Silver = new Theme(nameof(Office2010Silver));
        public static readonly Theme MetropolisDark = new Theme(nameof(MetropolisDark));
        public static readonly Theme TouchlineDark = new Theme(nameof(TouchlineDark));
        public static readonly Theme HybridApp = new Theme(nameof(HybridApp));
        public static readonly Theme Base = new Theme(nameof(Base));
        public static readonly Theme VS2017Light = new Theme(nameof(VS2017Light));
        public static readonly Theme VS2017Dark = new Theme(nameof(VS2017Dark));
        public static readonly Theme VS2017Blue = new Theme(nameof(VS2017Blue));
        public static readonly Theme MetropolisLight = new Theme(nameof(MetropolisLight));
        public static readonly Theme Office2013 = new Theme(nameof(Office2013));
        public static readonly Theme Office2013LightGray = new Theme(nameof(Office2013LightGray));
        public static readonly Theme Office2013DarkGray = new Theme(nameof(Office2013DarkGray));
        public static readonly Theme Office2016White = new Theme(nameof(Office2016White));
        public static readonly Theme Office2016Black = new Theme(nameof(Office2016Black));
        public static readonly Theme Office2016Colorful = new Theme(nameof(Office2016Colorful));
        public static readonly Theme Office2019White = new Theme(nameof(Office2019White));
        public static readonly Theme Office2019DarkGray = new Theme(nameof(Office2019DarkGray));
        public static readonly Theme Office2019Black = new Theme(nameof(Office2019Black));
        public static readonly Theme Office2019Colorful = new Theme(nameof(Office2019Colorful));
        public static readonly Theme Office2019HighContrast = new Theme(nameof(Office2019HighContrast));
        public static readonly Theme VisualStudio2013Light = new Theme(nameof(VisualStudio2013Light));
    }

    public class ThemePalette
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public ThemePalette(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, Color> Colors => colors;

        public void SetColor(string name, Color color)
        {
            colors[name] = color;
        }
    }

    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(Theme), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static Theme GetTheme(DependencyObject obj) => (Theme)obj.GetValue(ThemeProperty);

        /// <summary>
        /// Only stores the value, which descendants inherit; no theme resources are loaded, unlike
        /// DevExpress, where a theme set on an element restyles it.
        /// </summary>
        public static void SetTheme(DependencyObject obj, Theme value)
        {
            obj.SetValue(ThemeProperty, value);
        }
    }
}
