/*
 * Code-behind for a download progress page that shows a percentage, an animated status line and a
 * transfer speed. Callers set TotalValue, which is the progress bar's Maximum, and then update
 * Value; each change of Value rewrites the percentage text and moves the bar. A one-second
 * DispatcherTimer starts in the constructor and is stopped and released on Unloaded. Each tick
 * animates the dots and reports how much Value rose since the previous tick.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WelleNo.Business.View
{
    /// <summary>
    /// DownloadProgressPage.xaml 的交互逻辑
    /// </summary>

    public partial class DownloadProgressPage
    {
        /// <summary>
        /// Value at the previous tick, truncated to a whole number, used as the baseline for the
        /// next speed reading.
        /// </summary>
        private long lastValue;
        /// <summary>
        /// Dot count after the downloading text, shown as 1, 2, 3 and then reset so the next tick
        /// shows 1 again.
        /// </summary>
        private int pointCount;
        private DispatcherTimer speechTimer;

        public DownloadProgressPage()
        {
            InitializeComponent();

            speechTimer = new DispatcherTimer(DispatcherPriority.Normal);
            speechTimer.Interval = TimeSpan.FromSeconds(1);
            speechTimer.Tick += SpeechTimer_Tick;
            Unloaded += new RoutedEventHandler(DownloadProgressPage_Unloaded);
            speechTimer.Start();
        }

        /// <summary>
        /// The percentage divides by this, so it must be set before Value changes; with a Maximum
        /// of 0 the text is not a finite percentage.
        /// </summary>
        public double TotalValue { get => Progressbar.Maximum; set => Progressbar.Maximum = value; }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value),
               typeof(double),
               typeof(DownloadProgressPage),
            new PropertyMetadata(0.0, (s, e) =>
            {
                if (s is DownloadProgressPage control)
                {
                    // Example: NewValue 512 with TotalValue 2048 gives 25%.
                    control.ProgressTextblock.Text = $"{Math.Round((double)e.NewValue * 100 / control.TotalValue, 0)}%";
                    control.Progressbar.Value = (double)e.NewValue;
                }
            }));

        private void DownloadProgressPage_Unloaded(object sender, RoutedEventArgs e)
        {
            speechTimer.Stop();
            speechTimer.Tick -= SpeechTimer_Tick;
            speechTimer = null;
        }

        private void SpeechTimer_Tick(object sender, EventArgs e)
        {
            // Completion is read from the rendered text, so 99.6 of 100 already rounds to 100% and
            // switches to the finished messages.
            if (ProgressTextblock.Text == "100%")
            {
                DownloadingTextblock.Text = "即将开始安装";
                SpeechTextblock.Text = "下载已完成";
            }
            else
            {
                pointCount++;
                DownloadingTextblock.Text = "正在下载" + new string(Enumerable.Range(0, pointCount).Select(p => '.').ToArray());
                if (pointCount == 3)
                    pointCount = 0;

                // Example: Value rising from 3,000,000 to 4,572,864 gives 1,572,864, which is not
                // below 1024*1024, so the text shows 1.5 m/s.
                var speechValue = Value - lastValue;
                lastValue = (long)Value;
                if (speechValue / 1024 < 1)
                    SpeechTextblock.Text = Math.Round(speechValue, 2) + " byte/s";
                else if (speechValue / 1024 / 1024 < 1)
                    SpeechTextblock.Text = Math.Round(speechValue / 1024, 2) + " k/s";
                else
                    SpeechTextblock.Text = Math.Round(speechValue / 1024 / 1024, 2) + " m/s";
            }
        }
    }
}
