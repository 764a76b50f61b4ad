/*
 * A modal window for picking storage items or folders. A caller may set a reader or filter first,
 * since UseFilter returns the window for chaining. The caller then calls one of the Pick methods,
 * which configures the list and the view model, shows the dialog and blocks. The OK and
 * double-click handlers store the choice in pickedItems and close the dialog through DialogResult,
 * and Pick then returns that choice. Navigation, listing and reader commands are handled by the
 * shared StorageItemPickerViewModel.
 */
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelleNo.Arcgis.Controls
{
    /// <summary>
    /// 存储项目选择器：通过读取器浏览文件、地理数据库与地图服务，返回所选项目
    /// </summary>
    public partial class StorageItemPicker : Window
    {
        private readonly StorageItemPickerViewModel viewModel;
        /// <summary>
        /// The only channel from the event handlers back to Pick. It is replaced rather than
        /// mutated on each pick.
        /// </summary>
        private List<StorageItem> pickedItems = new List<StorageItem>();

        /// <summary>
        /// Opens at the folder of the given path, or at the file-system root when it is null or
        /// not found.
        /// </summary>
        public StorageItemPicker(string initialPath)
        {
            InitializeComponent();
            // The view model opens initialPath before the window binds to it, so the first listing
            // already shows that folder.
            viewModel = new StorageItemPickerViewModel(initialPath);
            DataContext = viewModel;
        }

        /// <summary>
        /// 可用的读取器
        /// </summary>
        public ObservableCollection<IStorageItemReader> StorageItemReaders => viewModel.StorageItemReaders;

        /// <summary>
        /// 当前读取器
        /// </summary>
        public IStorageItemReader CurrentReader
        {
            get { return viewModel.CurrentReader; }
            set { viewModel.CurrentReader = value; }
        }

        /// <summary>
        /// 当前打开位置的路径
        /// </summary>
        public IReadOnlyList<StorageItem> HistoryDisplaySource => viewModel.HistoryDisplaySource;

        /// <summary>
        /// 使用当前读取器中指定类型的过滤器
        /// </summary>
        public StorageItemPicker UseFilter(string type)
        {
            viewModel.UseFilter(type);
            return this;
        }

        /// <summary>
        /// 选择单个项目，取消时返回null
        /// </summary>
        public StorageItem PickItem() => Pick(false, false).FirstOrDefault();

        /// <summary>
        /// 选择多个项目，取消时返回空列表
        /// </summary>
        public List<StorageItem> PickItems() => Pick(true, false);

        /// <summary>
        /// 选择单个目录，取消时返回null
        /// </summary>
        public StorageItem PickFolder() => Pick(false, true).FirstOrDefault();

        /// <summary>
        /// 选择多个目录，取消时返回空列表
        /// </summary>
        public List<StorageItem> PickFolders() => Pick(true, true);

        private List<StorageItem> Pick(bool multiple, bool folders)
        {
            // Extended allows Ctrl/Shift multi-selection. With Single, SelectedItems holds at most
            // one item, so PickItem and PickFolder see one item or none.
            itemList.SelectionMode = multiple ? SelectionMode.Extended : SelectionMode.Single;
            viewModel.FoldersOnly = folders;
            // FoldersOnly has no change notification or refresh of its own, so the list must be
            // rebuilt here to drop leaves, or to bring them back, before the dialog appears.
            viewModel.Refresh();
            // Reset before showing, so a cancelled or closed dialog returns an empty list instead
            // of an earlier result.
            pickedItems = new List<StorageItem>();
            // Blocks until a handler sets DialogResult or the user closes the window.
            ShowDialog();
            return pickedItems;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Holds the selection in list order; in Single mode it has zero or one entry.
            var selected = itemList.SelectedItems.Cast<StorageItem>().ToList();
            // A folder pick with nothing selected takes the open folder itself.
            if (selected.Count == 0 && viewModel.FoldersOnly && viewModel.CurrentItem?.Source != null)
            {
                selected.Add(viewModel.CurrentItem);
            }
            // Returning here without setting DialogResult keeps the dialog open, so OK with
            // nothing usable selected does nothing.
            if (selected.Count == 0)
            {
                return;
            }
            pickedItems = selected;
            // Setting DialogResult to true closes the dialog and lets Pick return pickedItems.
            DialogResult = true;
        }

        private void ItemList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A container opens; a leaf is picked when items are asked for.
            if (itemList.SelectedItem is StorageItem item && !viewModel.Open(item) && !viewModel.FoldersOnly)
            {
                pickedItems = new List<StorageItem> { item };
                DialogResult = true;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            // GoBack with no argument removes the last path entry. It does nothing when only the
            // root is open.
            viewModel.GoBack();
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            // Each breadcrumb entry's DataContext is its StorageItem, and the path is cut back to
            // it. If the context is not a StorageItem, null is passed and the view moves up one
            // level instead.
            viewModel.GoBack((sender as FrameworkElement)?.DataContext as StorageItem);
        }

        private void Command_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is StorageItemCommand command)
            {
                // The view model decides by ParameterSource whether the command gets this
                // selection, the open item or null, and it relists afterwards.
                viewModel.RunCommand(command, itemList.SelectedItem as StorageItem);
            }
        }
    }
}
