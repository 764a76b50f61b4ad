/*
 * Code-behind for a waiting page that shows a bitmap from the project resources, converted from
 * System.Drawing to a WPF BitmapImage in the bitmap's own format.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WelleNo.Business.View
{
    /// <summary>
    /// PreferredLaunchPage.xaml 的交互逻辑
    /// </summary>
    public partial class PreferredLaunchPage
    {
        public PreferredLaunchPage()
        {
            InitializeComponent();

            img.Source = BitmapToBitmapImage(Properties.Resources.等待页背景图);
        }

        private BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, bitmap.RawFormat);
                image.BeginInit();
                image.StreamSource = stream;
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the stream; Freeze makes it read-only and usable across
                // threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
            }

            return image;
        }
    }
}
