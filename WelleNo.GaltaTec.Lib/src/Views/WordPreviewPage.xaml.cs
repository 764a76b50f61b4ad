/*
 * Obsolete window that loads the stored Word document into WordViewer once the window has loaded
 * and disposes the viewer when the window closes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// WordPreviewPage.xaml 的交互逻辑
    /// </summary>
    [Obsolete("直接使用资源管理器调用office打开文件预览，否则文档显示不全")]
    public partial class WordPreviewPage 
    {
        private string filepath;

        public WordPreviewPage(string path)
        {
            filepath = path;
            InitializeComponent();
        }

        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A null, empty or missing path leaves the viewer blank without raising an error.
            if (string.IsNullOrEmpty(filepath))
                return;

            if (!File.Exists(filepath))
                return;

            //加载Word文档
            WordViewer.LoadDocument(filepath);
        }

        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
            WordViewer.Dispose();
        }
    }
}
