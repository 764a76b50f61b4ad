/*
 * Code-behind for a download progress window whose TotalValue and Value drive a progress bar.
 * Setters push each value straight to the bar, truncated to int, and the Loaded handler applies
 * the stored values again.
 */
using WelleNo.Plugin;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Business.View
{
    /// <summary>
    /// DownloadProgressPage.xaml 的交互逻辑
    /// </summary>
    [ControlItem("0101010001", "下载进度条显示对话框", "")]
    public partial class DownloadProgressPage : DownloadProgressWindow
    {
        public DownloadProgressPage()
        {
            InitializeComponent();
            this.Loaded += DownloadProgressPage_Loaded;
        }

        private void DownloadProgressPage_Loaded(object sender, RoutedEventArgs e)
        {
            progressBarControl1.Properties.Minimum = 0;
            // Reapplies the stored values once the window has loaded, so the bar matches whatever
            // was set earlier.
            progressBarControl1.Properties.Maximum = (int)this.TotalValue;
            progressBarControl1.EditValue = (int)this.Value;
        }
        double total = 0;
        public double TotalValue
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
                progressBarControl1.Properties.Maximum = (int)this.TotalValue;
            }
        }

        double val = 0;
        public double Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                progressBarControl1.EditValue = (int)this.Value;
            }
        }
    }
}
