/*
 * Runs the login window, whose look is driven by dependency properties. Each property's change
 * callback pushes the new value straight onto a named element: the background grid, welcome text,
 * title, icon, or an optional extra button with its command and parameter. A Messenger message
 * closes the window. The callbacks run only when a value changes, so each element starts from its
 * XAML state until its property is set.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelleNo.Business.View
{
    /// <summary>
    /// UserloginPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserloginPage : ThemedWindow
    {
        public UserloginPage()
        {
            InitializeComponent();
            // Any bool sent with the "UserloginPage" token closes the window, whether it is true
            // or false.
            Messenger.Default.Register<bool>(this, "UserloginPage", m =>
             {
                 this.Close();
             });
        }

        public BitmapSource BackgroundImage
        {
            set { this.SetValue(BackgroundImageProperty, value); }
            get { return (BitmapSource)this.GetValue(BackgroundImageProperty); }
        }
        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register(nameof(BackgroundImage), typeof(BitmapSource), typeof(UserloginPage), new PropertyMetadata(null, (s, e) =>
            {
                var rootGrid = (s as UserloginPage)?.RootGrid;
                if (rootGrid != null)
                {
                    // A null image falls back to a plain white background; otherwise the image
                    // fills the grid by cropping, keeping its aspect ratio.
                    if (e.NewValue == null)
                        rootGrid.Background = new SolidColorBrush(Colors.White);
                    else
                        rootGrid.Background = new ImageBrush(e.NewValue as ImageSource)
                        {
                            Stretch = Stretch.UniformToFill
                        };
                }
            }));


        public bool ShowWelcomeText
        {
            set { this.SetValue(ShowWelcomeTextProperty, value); }
            get { return (bool)this.GetValue(ShowWelcomeTextProperty); }
        }
        public static readonly DependencyProperty ShowWelcomeTextProperty =
            DependencyProperty.Register(nameof(ShowWelcomeText), typeof(bool), typeof(UserloginPage), new PropertyMetadata(true, (s, e) =>
            {
                var sender = s as UserloginPage;
                if (sender != null)
                {
                    // Hiding the welcome text also stacks the logo and title vertically instead of
                    // side by side.
                    if ((bool)e.NewValue)
                    {
                        sender.WelcomeTextblock.Visibility = Visibility.Visible;
                        sender.LogoTitleStackPanel.Orientation = Orientation.Horizontal;
                    }
                    else
                    {
                        sender.WelcomeTextblock.Visibility = Visibility.Collapsed;
                        sender.LogoTitleStackPanel.Orientation = Orientation.Vertical;
                    }
                }
            }));

        public string LoginTitle
        {
            set { this.SetValue(LoginTitleProperty, value); }
            get { return (string)this.GetValue(LoginTitleProperty); }
        }
        /// <summary>
        /// The default title "登录" is not pushed to TextblockTitle by this callback, which runs only
        /// on later changes.
        /// </summary>
        public static readonly DependencyProperty LoginTitleProperty =
            DependencyProperty.Register(nameof(LoginTitle), typeof(string), typeof(UserloginPage), new PropertyMetadata("登录", (s, e) =>
            {
                (s as UserloginPage).TextblockTitle.Text = e.NewValue as string;
            }));

        public string LoginIcon
        {
            set { this.SetValue(LoginIconProperty, value); }
            get { return (string)this.GetValue(LoginIconProperty); }
        }
        public static readonly DependencyProperty LoginIconProperty =
            DependencyProperty.Register(nameof(LoginIcon), typeof(string), typeof(UserloginPage), new PropertyMetadata(null, (s, e) =>
            {
                var imgSource = e.NewValue as string;

                // A null or empty path leaves the current icon as it is.
                if (string.IsNullOrEmpty(imgSource)) return;

                // Only a path to an existing file is loaded, through SvgImageSource; any other
                // string clears the icon.
                if (File.Exists(imgSource))
                {
                    Controls.SvgImageSource.SetSvgSource((s as UserloginPage).IconImage, imgSource);
                }
                else
                {
                    (s as UserloginPage).IconImage.Source = null;
                }

                (s as UserloginPage).IconImage.Visibility = (s as UserloginPage).IconImage.Source == null ? Visibility.Collapsed : Visibility.Visible;
            }));

        public string ExtraButtonContent
        {
            set { this.SetValue(ExtraButtonContentProperty, value); }
            get { return (string)this.GetValue(ExtraButtonContentProperty); }
        }
        public static readonly DependencyProperty ExtraButtonContentProperty =
            DependencyProperty.Register(nameof(ExtraButtonContent), typeof(string), typeof(UserloginPage), new PropertyMetadata("", (s, e) =>
            {
                // Only null hides the extra button; any string, including an empty one, shows it
                // with that text.
                var value = e.NewValue as string;

                if (value != null)
                {
                    (s as UserloginPage).otherButton.Content = value;
                    (s as UserloginPage).otherButton.Visibility = Visibility.Visible;
                }
                else
                {
                    (s as UserloginPage).otherButton.Visibility = Visibility.Collapsed;
                }
            }));


        public ICommand ExtraButtonCommand
        {
            set { this.SetValue(ExtraButtonCommandProperty, value); }
            get { return (ICommand)this.GetValue(ExtraButtonCommandProperty); }
        }
        public static readonly DependencyProperty ExtraButtonCommandProperty =
            DependencyProperty.Register(nameof(ExtraButtonCommand), typeof(ICommand), typeof(UserloginPage), new PropertyMetadata(null, (s, e) =>
            {
                (s as UserloginPage).otherButton.Command = e.NewValue as ICommand;
            }));
        public object ExtraButtonCommandParameter
        {
            set { this.SetValue(ExtraButtonCommandParameterProperty, value); }
            get { return this.GetValue(ExtraButtonCommandParameterProperty); }
        }
        public static readonly DependencyProperty ExtraButtonCommandParameterProperty =
                DependencyProperty.Register(nameof(ExtraButtonCommandParameter), typeof(object), typeof(UserloginPage), new PropertyMetadata(null, (s, e) =>
                {
                    (s as UserloginPage).otherButton.CommandParameter = e.NewValue;
                }));
    }
}
