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
  public class ContentDialogEx : ThemedWindow, System.Windows.Markup.IComponentConnector {
        // 避免多次关闭
        private bool closing;

        internal System.Windows.Controls.Border RootBorder;
        internal System.Windows.Controls.TextBlock titleTextBlock;
        internal System.Windows.Controls.Border closeButton;
        internal System.Windows.Media.SolidColorBrush closeButtonBrush;
        internal System.Windows.Controls.Border WindowContentBorder;
        internal System.Windows.Shapes.Ellipse iconEllipse;
        internal System.Windows.Controls.TextBlock iconTextBlock;
        internal System.Windows.Media.RotateTransform iconRotateTransform;
        internal System.Windows.Controls.TextBlock contentTextBlock;
        internal System.Windows.Controls.StackPanel ButtonStackPanel;
        internal System.Windows.Controls.Button okButton;
        internal System.Windows.Controls.Button cancelButton;
        internal System.Windows.Controls.Button cancelButton1;
        private bool _contentLoaded;

    private const double MaxHeight = 600;

        public ContentDialogEx(ContentDialogMode mode, string content, string title = "")
        {
            InitializeComponent();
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
                default:
                    {
                        okButton.Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? "确定" : "Ok";
                        iconTextBlock.RenderTransformOrigin = new Point(0.5, 1);
                        cancelButton.Visibility = cancelButton1.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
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
            double height = ((TextBlock)sender).ActualHeight > iconEllipse.ActualHeight ? ((TextBlock)sender).ActualHeight : iconEllipse.ActualHeight;
            height += 80;
            Height = height > MaxHeight ? 600 : height;
           
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            cancelButton1_Click(null, null);
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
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

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocater = new Uri("/WelleNo.Plugin;component/control/contentdialogex.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.RootBorder = (System.Windows.Controls.Border)target;
                    break;
                case 2:
                    ((System.Windows.Controls.Grid)target).MouseMove += new System.Windows.Input.MouseEventHandler(this.Grid_MouseMove);
                    break;
                case 3:
                    this.titleTextBlock = (System.Windows.Controls.TextBlock)target;
                    break;
                case 4:
                    this.closeButton = (System.Windows.Controls.Border)target;
                    this.closeButton.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonUp);
                    break;
                case 5:
                    this.closeButtonBrush = (System.Windows.Media.SolidColorBrush)target;
                    break;
                case 6:
                    ((System.Windows.Controls.TextBlock)target).MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonUp);
                    break;
                case 7:
                    this.WindowContentBorder = (System.Windows.Controls.Border)target;
                    break;
                case 8:
                    this.iconEllipse = (System.Windows.Shapes.Ellipse)target;
                    break;
                case 9:
                    this.iconTextBlock = (System.Windows.Controls.TextBlock)target;
                    break;
                case 10:
                    this.iconRotateTransform = (System.Windows.Media.RotateTransform)target;
                    break;
                case 11:
                    this.contentTextBlock = (System.Windows.Controls.TextBlock)target;
                    this.contentTextBlock.Loaded += new System.Windows.RoutedEventHandler(this.ContentTextBlock_Loaded);
                    break;
                case 12:
                    this.ButtonStackPanel = (System.Windows.Controls.StackPanel)target;
                    break;
                case 13:
                    this.okButton = (System.Windows.Controls.Button)target;
                    this.okButton.Click += new System.Windows.RoutedEventHandler(this.Button_Click);
                    break;
                case 14:
                    this.cancelButton = (System.Windows.Controls.Button)target;
                    this.cancelButton.Click += new System.Windows.RoutedEventHandler(this.CancelButton_Click);
                    break;
                case 15:
                    this.cancelButton1 = (System.Windows.Controls.Button)target;
                    this.cancelButton1.Click += new System.Windows.RoutedEventHandler(this.cancelButton1_Click);
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
  }
}
