/*
 * Lets any DependencyObject set its SVG image as obj.SetSvgSource(path). The call goes straight to
 * SvgImageSource with nothing changed.
 */
using WelleNo.Controls;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class SvgImageSourceExtensions
    {
        /// <summary>
        /// 设置Svg图像，同SvgImageSource.SetSvgSource
        /// </summary>
        /// <param name="obj">图像所在的控件或栏目项</param>
        /// <param name="path">svg文件路径</param>
        public static void SetSvgSource(this DependencyObject obj, string path)
        {
            SvgImageSource.SetSvgSource(obj, path);
        }
    }
}
