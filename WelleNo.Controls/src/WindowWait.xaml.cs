/*
 * A wait window whose tip text collapses when empty. When options are given, it applies topmost,
 * easing and duration settings to the first animation of the defaultStoryBoard resource. If the
 * configured image file exists, it replaces the window's layout with that image.
 */
using WelleNo.Controls.Models;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelleNo.Controls
{
    /// <summary>
    /// WindowWait.xaml 的交互逻辑
    /// </summary>
    public partial class WindowWait : Window
    {
        private Storyboard Storyboard { get; }

        public string Text
        {
            get { return TipTextBlock.Text; }
            set
            {
                TipTextBlock.Text = value;
                // An empty or null text collapses the text block, so it takes up no space.
                if (string.IsNullOrEmpty(value))
                    TipTextBlock.Visibility = Visibility.Collapsed;
                else
                    TipTextBlock.Visibility = Visibility.Visible;
            }
        }

        public WindowWait()
        {
            InitializeComponent();
            // Both constructors expect the storyboard's first child to be a DoubleAnimation.
            Storyboard = Resources["defaultStoryBoard"] as Storyboard;
            (Storyboard.Children[0] as DoubleAnimation).EasingFunction = null;
        }

        public WindowWait(WaitWindowOption option)
        {
            InitializeComponent();
            Topmost = option.IsTopmostEnabled;
            Storyboard = Resources["defaultStoryBoard"] as Storyboard;
            if (!option.IsEasingFunctionEnabled)
            {
                (Storyboard.Children[0] as DoubleAnimation).EasingFunction = null;
            }
            (Storyboard.Children[0] as DoubleAnimation).Duration = option.Duration;

            // If the file is missing, the built-in layout is kept and this constructor does not
            // start the storyboard.
            if (File.Exists(option.ImageFile))
            {
                // The existing rotate transform is reused on the new image, which turns about its
                // centre because RenderTransformOrigin is 0.5,0.5.
                var spinnerRotate = SpinnerRotate;
                LayoutRoot.Children.Clear();
                var img = new Image()
                {
                    Width = option.ImageSize.Width,
                    Height = option.ImageSize.Height,
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };
                img.RenderTransform = spinnerRotate;
                SvgImageSource.SetSvgSource(img, option.ImageFile);
                this.LayoutRoot.Children.Add(img);
                // For GIF images the storyboard is not started, so the image is not rotated by it.
                if (!option.IsGifImageFormat)
                {
                    Storyboard.Begin();
                }
            }
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The null check covers the case where the storyboard resource was missing or not a
            // Storyboard.
            Storyboard?.Stop();
        }
    }
}
