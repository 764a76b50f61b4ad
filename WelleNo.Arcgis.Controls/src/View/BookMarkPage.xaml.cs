/*
 * A bookmark window whose list and actions are bound to a BookMarkViewModel tied to the given map
 * control. The code-behind only forwards a double-clicked PrjBookmark to that view model.
 */
using ESRI.ArcGIS.Controls;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 书签列表：添加、编辑、删除、更新书签，双击跳转到书签位置
    /// </summary>
    public partial class BookMarkPage : Window
    {
        private readonly BookMarkViewModel viewModel;

        public BookMarkPage(AxMapControl mapControl)
        {
            InitializeComponent();
            // MapControl is set in the initializer, before DataContext, so the view model is wired
            // to the map before any binding reads it.
            viewModel = new BookMarkViewModel { MapControl = mapControl };
            this.DataContext = viewModel;
        }

        private void BookmarkList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The pattern test skips double-clicks that leave no PrjBookmark selected.
            if (bookmarkList.SelectedItem is PrjBookmark book)
            {
                viewModel.BookMarkClickEvent(book);
            }
        }
    }
}
