/*
 * Picker dialog that fills a combo box with the given items and preselects the first. Confirming
 * copies the selection to SelectedItem and sets DialogResult to true. Cancelling sets DialogResult
 * to false.
 */
using DevExpress.Xpf.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// ItemSelectPage.xaml 的交互逻辑
    /// </summary>
    public partial class ItemSelectPage : ThemedWindow
    {
        public object SelectedItem { get; set; }
        public ItemSelectPage(IEnumerable<object> list, string title = "")
        {
            InitializeComponent();
            TitleTextBlock.Text = title ?? "";
            Combobox.ItemsSource = list;
            // An empty list leaves both SelectedItem and the combo box selection null.
            Combobox.SelectedItem = SelectedItem = list.FirstOrDefault();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem changes only on confirm, so a cancelled dialog keeps the first item.
            SelectedItem = Combobox.SelectedItem;
            DialogResult = true;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
