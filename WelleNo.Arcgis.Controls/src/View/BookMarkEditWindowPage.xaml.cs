/*
 * The window only builds its XAML; its fields and edits run through whatever DataContext the
 * caller assigns.
 */
using System.Windows;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 书签名称编辑窗口，DataContext为书签视图模型
    /// </summary>
    public partial class BookMarkEditWindowPage : Window
    {
        public BookMarkEditWindowPage()
        {
            InitializeComponent();
        }
    }
}
