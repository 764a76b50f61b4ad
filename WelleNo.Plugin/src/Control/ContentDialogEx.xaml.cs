/*
 * Builds a themed message dialog whose look is set once in the constructor from
 * MessageServiceOptions.Current, with buttons, icon and labels chosen by the ContentDialogMode
 * passed in. The three button paths and the border click all close it through the shared closing
 * flag. Each sets DialogResult and a Tag string of "Yes", "No" or "Cancel", so a caller can tell
 * No from Cancel even though both give DialogResult false. Once the content text is laid out, its
 * loaded handler sizes the window height to fit, capped by MaxHeight, and a left-button drag on
 * the grid moves the window.
 */
#nullable disable
using DevExpress.Xpf.Core;
using WelleNo.Plugin.Models;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WelleNo.Plugin.Control
{
  /// <summary>
  /// ContentDialogEx.xaml 的交互逻辑
  /// </summary>
  public partial class ContentDialogEx : ThemedWindow {
        // 避免多次关闭
        private bool closing;


    /// <summary>
    /// Height cap used by ContentTextBlock_Loaded. Inside this class the name means this constant,
    /// not the inherited window property, so it does not itself limit the window.
    /// </summary>
    private const double MaxHeight = 600;

        public ContentDialogEx(ContentDialogMode mode, string content, string title = "")
        {
            InitializeComponent();
            // Options are read only here, so changing MessageServiceOptions.Current later does not
            // alter a dialog that is already built.
            Topmost = MessageServiceOptions.Current.IsWindowOnTopEnabled;
            if (!MessageServiceOptions.Current.ShowContentBorder)
            {
                WindowContentBorder.BorderThickness=new Thickness(0);
                ButtonStackPanel.Margin = new Thickness(0);
                closeButton.Margin =new Thickness(0);
            }
            if (!MessageServiceOptions.Current.ShowWindowBorder)
            {
                BorderThickness = new Thickness(0);
            }
            if (!MessageServiceOptions.Current.IsTitleHorizontalCenter)
            {
                titleTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }

            // 按钮背景色
            if (MessageServiceOptions.Current.PrimeryButtonBackground is Color buttonBackGroundColor)
            {
                okButton.Background = new SolidColorBrush(buttonBackGroundColor);
                // Weighted brightness picks a readable text colour: white (255,255,255) scores
                // about 252.7 and gets black text, while pure red (255,0,0) scores about 76.2 and
                // gets white text.
                if (buttonBackGroundColor.R * 0.299 + buttonBackGroundColor.G * 0.578 + buttonBackGroundColor.B * 0.114 >= 192)
                {
                    okButton.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    okButton.Foreground = new SolidColorBrush(Colors.White);
                }
            }
           
            switch (mode)
            {
                case ContentDialogMode.Error:
                    {
                        // Culture names containing "zh", such as "zh-CN", get Chinese labels; any
                        // other culture, including the invariant one with an empty name, gets
                        // English.
                        okButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "确定" : "Ok";
                        iconTextBlock.Text = "X";
                        iconEllipse.Fill = new SolidColorBrush(Color.FromRgb(204, 52, 51));
                        cancelButton.Visibility = cancelButton1.Visibility = Visibility.Collapsed;
                        break;
                    }
                case ContentDialogMode.YesNoQuestion:
                    {
                        okButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "是" : "Yes";
                        cancelButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "否" : "No";
                        iconTextBlock.Text = "?";
                        iconTextBlock.RenderTransformOrigin = new Point(0.5, 1);
                        // Two choices only: the third button is hidden, so this mode can end with
                        // Tag "Yes" or "No" from the buttons.
                        cancelButton1.Visibility = Visibility.Collapsed;
                        break;
                    }
                case ContentDialogMode.YesNoCancelQuestion:
                    {
                        okButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "是" : "Yes";
                        cancelButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "否" : "No";
                        cancelButton1.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "取消" : "Cancel";
                        iconTextBlock.Text = "?";
                        iconTextBlock.RenderTransformOrigin = new Point(0.5, 1);
                        break;
                    }
                // Info and any other value show a single OK button and hide both other buttons.
                default:
                    {
                        okButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "确定" : "Ok";
                        iconTextBlock.RenderTransformOrigin = new Point(0.5, 1);
                        cancelButton.Visibility = cancelButton1.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
            // Null content or title shows as empty text rather than failing.
            contentTextBlock.Text = content ?? "";
            titleTextBlock.Text = title ?? "";
        }

        /// <summary>
        /// 拒绝按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (closing) return;
            closing = true;

            DialogResult = false;
            // Tag carries the choice because No and Cancel both set DialogResult to false.
            Tag = "No";
            Close();
        }

        /// <summary>
        /// 接受按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (closing) return;
            closing = true;

            DialogResult = true;
            Tag = "Yes";
            Close();
        }

        private void ContentTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Height is the taller of the text and the icon, plus 80 for the rest of the layout:
            // text 40 high with icon 48 gives 128, and text 700 high gives 780, which is capped to
            // 600.
            double height = ((TextBlock)sender).ActualHeight > iconEllipse.ActualHeight ? ((TextBlock)sender).ActualHeight : iconEllipse.ActualHeight;
            height += 80;
            Height = height > MaxHeight ? MaxHeight : height;
           
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left-button release on this border ends the dialog the same way as the third
            // button, with Tag "Cancel".
            cancelButton1_Click(null, null);
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only called while the left button is held.
                DragMove();
            }
        }

    private void cancelButton1_Click(object sender, RoutedEventArgs e)
    {
      if (closing) return;
      closing = true;

      DialogResult = false;
      Tag = "Cancel";
      Close();
    }

        public enum ContentDialogMode
        {
            Error,
            Info,
            YesNoQuestion,
            YesNoCancelQuestion
        }
  }
}
