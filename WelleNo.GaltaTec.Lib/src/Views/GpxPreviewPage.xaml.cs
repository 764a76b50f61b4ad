/*
 * Window that shows the text passed to its constructor in its preview control once the XAML has
 * loaded.
 */
using DevExpress.Xpf.Core;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// GpxPreviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class GpxPreviewPage : ThemedWindow
    {
        public GpxPreviewPage(string text)
        {
            InitializeComponent();
            preview.Text = text;
        }


    }
}
