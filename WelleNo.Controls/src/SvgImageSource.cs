/*
 * Provides an attached string property that loads an image file and shows it on a WPF Image or a
 * DevExpress bar item. Each change of the property calls CreateImageSource, which resolves a
 * relative path against the application base directory. It renders .svg files through the
 * DevExpress SVG renderer and loads other files as bitmaps.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DevExpress.Utils.Svg;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using Image = System.Windows.Controls.Image;

namespace WelleNo.Controls
{
    public class SvgImageSource
    {
        /// <summary>
        /// 设置Svg图像
        /// </summary>
        public static readonly DependencyProperty SvgSourceProperty = DependencyProperty.RegisterAttached("SvgSource", typeof(string),
            typeof(SvgImageSource), new PropertyMetadata(null, (s, e) =>
            {
                // Image is checked first; a BarItem gets the same source as both its small and
                // large glyph, and other targets are left unchanged.
                var image = s as Image;
                if (image != null)
                    image.Source = CreateImageSource(e.NewValue as string);
                else if (s is DevExpress.Xpf.Bars.BarItem barItem)
                    barItem.Glyph = barItem.LargeGlyph = CreateImageSource(e.NewValue as string);
            }));

        public static string GetSvgSource(DependencyObject obj)
        {
            return (string)obj.GetValue(SvgSourceProperty);
        }
        public static void SetSvgSource(DependencyObject obj, string value)
        {
            obj.SetValue(SvgSourceProperty, value);
        }

        /// <summary>
        /// 创建图像资源
        /// </summary>
        /// <param name="imagePath">图像地址</param>
        /// <returns></returns>
        static ImageSource CreateImageSource(string imagePath)
        {
            ImageSource imageSource = null;
            // A null or empty path returns null, which clears the image on the target.
            if (string.IsNullOrEmpty(imagePath))
            {
                return null;
            }
            else if (!System.IO.Path.IsPathRooted(imagePath))
            {
                // For example, the value Icons\a.svg is looked up as Icons\a.svg under the
                // application's base directory.
                imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagePath);
            }
            // A missing file yields null rather than an exception, so the target simply shows no
            // image.
            if (System.IO.File.Exists(imagePath))
            {
                // The extension test is case-sensitive, so an upper-case .SVG file takes the
                // bitmap branch.
                if (imagePath.EndsWith(".svg"))
                {
                    var image = SvgImage.FromFile(imagePath);
                    // The SVG is rendered at its own declared width and height.
                    var size = new Size(image.Width, image.Height);
                    imageSource = WpfSvgRenderer.CreateImageSource(image, size, new WpfSvgPalette(), "", true, true);
                }
                else
                {
                    imageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imagePath));
                }
            }
            return imageSource;
        }

    }
}
