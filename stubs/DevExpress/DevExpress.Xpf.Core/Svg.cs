// Stand-in for DevExpress.Utils.Svg and DevExpress.Xpf.Core.Native.WpfSvgRenderer (DevExpress SVG support):
// reads the declared size of an .svg file; rendering gives a blank image of that size.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace DevExpress.Utils.Svg
{
    /// <summary>
    /// Size comes from the root's width and height with any "px" removed, falling back to the
    /// viewBox's third and fourth numbers when either is missing or not positive; rendering ignores
    /// image, palette and state and gives a transparent bitmap of at least 1×1, unlike DevExpress,
    /// which draws the SVG.
    /// </summary>
    public class SvgImage
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public static SvgImage FromFile(string path)
        {
            using (var stream = File.OpenRead(path))
                return FromStream(stream);
        }

        public static SvgImage FromStream(Stream stream)
        {
            var root = XElement.Load(stream);
            double width = ParseLength(root.Attribute("width")?.Value);
            double height = ParseLength(root.Attribute("height")?.Value);
            var viewBox = root.Attribute("viewBox")?.Value?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (viewBox != null && viewBox.Length == 4)
            {
                if (width <= 0) width = ParseLength(viewBox[2]);
                if (height <= 0) height = ParseLength(viewBox[3]);
            }
            return new SvgImage { Width = width, Height = height };
        }

        private static double ParseLength(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;
            value = value.Trim().Replace("px", "");
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        }
    }

    public class WpfSvgPalette
    {
    }
}

namespace DevExpress.Xpf.Core.Native
{
    using DevExpress.Utils.Svg;

    public static class WpfSvgRenderer
    {
        public static ImageSource CreateImageSource(SvgImage image, Size size, WpfSvgPalette palette, string state, bool usePalette, bool autoSize)
        {
            int w = Math.Max(1, (int)Math.Ceiling(size.Width));
            int h = Math.Max(1, (int)Math.Ceiling(size.Height));
            return BitmapSource.Create(w, h, 96, 96, PixelFormats.Bgra32, null, new byte[w * h * 4], w * 4);
        }
    }
}
