/*
 * Attached property that sets the hint text in a GridControl's group panel. If the grid is already
 * loaded, the text goes to the first TextBlock among its children. Otherwise the text is applied
 * on Loaded, where the TextBlock named PART_GroupPanelDragText is preferred and the first
 * TextBlock is the fallback.
 */
using DevExpress.Xpf.Grid;
using WelleNo.Plugin.Extension;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// 设置GridControl分组面板的提示文本, 默认是PART_GroupPanelDragText
    /// </summary>
    class GridControlGroupPanel
    {
        /// <summary>
        /// The default value is null, and the change callback does nothing for targets that are not
        /// a GridControl.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(GridControlGroupPanel),
                new PropertyMetadata(null, (s, e) =>
                {
                    if (s is GridControl gridControl)
                    {
                        if (gridControl.IsLoaded)
                        {
                            gridControl.GetChildren<TextBlock>().First().Text = e.NewValue as string;
                        }
                        else
                        {
                            // Each change made before loading adds one more Loaded handler, and
                            // each handler writes the value from its own change.
                            gridControl.Loaded += (ss, ee) =>
                            {
                                // 插件使用不同语言可能会导致"PART_GroupPanelDragText"会有变化, 这里做兼容处理
                                var vs = (ss as GridControl).GetChildren<TextBlock>();
                                (vs.FirstOrDefault(p => p.Name == "PART_GroupPanelDragText") ?? vs.FirstOrDefault()).Text = e.NewValue as string;
                            };
                        }
                    }
                }));


        /// <summary>
        /// GetText and SetText are the accessors XAML uses to read and write the attached Text
        /// value.
        /// </summary>
        public static string GetText(DependencyObject obj) => (string)obj.GetValue(TextProperty);

        public static void SetText(DependencyObject obj, string value) => obj.SetValue(TextProperty, value);

    }
}
