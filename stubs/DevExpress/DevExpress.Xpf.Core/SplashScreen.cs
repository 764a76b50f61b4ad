// Stand-in for the DevExpress WPF splash screen manager and scroll bar options (DevExpress.Xpf.Core): a plain
// wait indicator window shown over the owner and closed on request, and the attached scroll bar mode.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Show first closes any earlier indicator, then waits the start delay on a dispatcher timer
    /// and opens a borderless "Loading..." window, centred on the owner only when that owner is
    /// visible; trackOwnerPosition and inputBlock are ignored here, and Close also cancels a delay
    /// not yet run.
    /// </summary>
    public enum InputBlockMode
    {
        None
    }

    public enum ScrollBarMode
    {
        Standard,
        TouchOverlap
    }

    public static class ScrollBarExtensions
    {
        public static readonly DependencyProperty ScrollBarModeProperty = DependencyProperty.RegisterAttached("ScrollBarMode", typeof(ScrollBarMode), typeof(ScrollBarExtensions));

        public static void SetScrollBarMode(DependencyObject element, ScrollBarMode value) => element.SetValue(ScrollBarModeProperty, value);

        public static ScrollBarMode GetScrollBarMode(DependencyObject element) => (ScrollBarMode)element.GetValue(ScrollBarModeProperty);
    }

    public class SplashScreenManager
    {
        private Window window;
        private DispatcherTimer delay;

        private SplashScreenManager()
        {
        }

        public static SplashScreenManager CreateWaitIndicator() => new SplashScreenManager();

        /// <summary>Shows a small "loading" window after the start delay (in milliseconds), unless closed before.</summary>
        public void Show(Window owner, WindowStartupLocation startupLocation, bool trackOwnerPosition, InputBlockMode inputBlock, int startupDelay)
        {
            Close();
            delay = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(startupDelay) };
            delay.Tick += (s, e) =>
            {
                Close();
                window = new Window
                {
                    Owner = owner != null && owner.IsVisible ? owner : null,
                    WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : startupLocation,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = new TextBlock { Text = "Loading...", Margin = new Thickness(24) }
                };
                window.Show();
            };
            delay.Start();
        }

        public void Close()
        {
            delay?.Stop();
            delay = null;
            window?.Close();
            window = null;
        }
    }
}
