/*
 * Shows a modal form for a new database connection, then appends it as a StorageItem to
 * Configs\GeoDatabaseReader.xml under the application base directory. The combo box chooses which
 * of two fields is shown and required: an instance name when the selected type contains "Oracle",
 * otherwise a database name. The OK handler checks the fields and only closes the dialog once they
 * pass. After a confirmed close, the values are joined into a line-per-key text block and stored
 * as the item's Source. The existing list is read, the file is deleted, and the list is written
 * back with the new item on the end.
 */
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// SDE创建命令
    /// </summary>
    internal class SdeDatabaseCreateCommand : StorageItemCommand
    {
        /// <summary>
        /// Holds the first three names of SdeType in declaration order, and these are the only
        /// types the combo box offers. The delete command builds its own list from every name, so a
        /// SourceType saved here is always in that larger list.
        /// </summary>
        private readonly string[] sdeDatabase = Enum.GetNames(typeof(SdeType)).Take(3).ToArray();

        public SdeDatabaseCreateCommand() : base("新建数据库连接", "新建数据库连接") { }

        /// <summary>
        /// No parameter is taken from the tree, and Run never reads its storageItem argument.
        /// </summary>
        public override StorageItemCommandParameterSource ParameterSource => StorageItemCommandParameterSource.None;

        public override void Run(StorageItem storageItem)
        {
            var window = new Window()
            {
                Title = "添加数据库连接信息",
                Width = 360,
                Height = 430,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // The scroll bar is hidden but scrolling still works, so fields taller than the fixed
            // 430-pixel window can still be reached with the mouse wheel.
            var scrollView = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Hidden };
            var container = new StackPanel() { Margin = new Thickness(12, 6, 12, 6) };
            scrollView.Content = container;
            window.Content = scrollView;
            container.Children.Add(new TextBlock() { Text = "数据库类型", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            // SelectedItem is set here, before the SelectionChanged handler is attached, so that
            // handler does not run for this first selection.
            var databaseComboBox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Stretch, ItemsSource = sdeDatabase, SelectedItem = sdeDatabase[0], Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(databaseComboBox);
            container.Children.Add(new TextBlock() { Text = "服务器IP", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var ipTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(ipTextBox);
            container.Children.Add(new TextBlock() { Text = "服务器端口", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var portTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(portTextBox);
            // The instance row starts visible and the database-name rows start collapsed. These
            // starting states are set in the initializers because the handler below only reacts to
            // later changes.
            var instanceTextblock = new TextBlock() { Text = "实例", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left };
            container.Children.Add(instanceTextblock);
            var instanceTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(instanceTextBox);
            var databaseNameTextblock = new TextBlock() { Text = "数据库", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left, Visibility = Visibility.Collapsed };
            container.Children.Add(databaseNameTextblock);
            var selectedDatabaseNameTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0), Visibility = Visibility.Collapsed };
            container.Children.Add(selectedDatabaseNameTextBox);
            container.Children.Add(new TextBlock() { Text = "用户名", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var userNameTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(userNameTextBox);
            container.Children.Add(new TextBlock() { Text = "密码", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var passwordTextBox = new PasswordBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(passwordTextBox);
            container.Children.Add(new TextBlock() { Text = "版本", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            //默认版本号：sde.DEFAULT
            var versionTextBox = new TextBox() { Text = "sde.DEFAULT",HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(versionTextBox);

            // The two field pairs always take opposite visibilities. For a type name containing
            // "Oracle", the instance pair is shown and the database pair is collapsed; for any
            // other name it is the reverse.
            databaseComboBox.SelectionChanged += (s, e) =>
            {
                var visible = !databaseComboBox.SelectedItem.ToString().Contains("Oracle");
                databaseNameTextblock.Visibility = selectedDatabaseNameTextBox.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                instanceTextblock.Visibility = instanceTextBox.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
            };
            var okBtn = new Button()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(12, 6, 12, 6),
                Padding = new Thickness(24, 6, 24, 6),
                Content = "确定"
            };
            okBtn.Click += (sender, args) =>
            {
                // Fields are checked top to bottom and only the first missing one is reported.
                // Returning leaves DialogResult unset, so the dialog stays open for correction.
                if (string.IsNullOrWhiteSpace(ipTextBox.Text))
                {
                    MessageService.ShowError("请补充IP地址信息");
                    return;
                }
                if (string.IsNullOrWhiteSpace(portTextBox.Text))
                {
                    MessageService.ShowError("请补充端口信息");
                    return;
                }
                if (string.IsNullOrWhiteSpace(userNameTextBox.Text) || string.IsNullOrWhiteSpace(passwordTextBox.Password))
                {
                    MessageService.ShowError("请补充账户信息");
                    return;
                }
                // The same "Oracle" substring test as the visibility handler decides which of the
                // two fields is required. A hidden field is never checked, even if it is empty.
                if ((databaseComboBox.SelectedItem.ToString().Contains("Oracle") && string.IsNullOrWhiteSpace(instanceTextBox.Text)))
                {
                    MessageService.ShowError("请补充实例名称");
                    return;
                }
                if ((!databaseComboBox.SelectedItem.ToString().Contains("Oracle") && string.IsNullOrWhiteSpace(selectedDatabaseNameTextBox.Text)))
                {
                    MessageService.ShowError("请补充数据库名称");
                    return;
                }
                // Setting DialogResult to true is what makes ShowDialog return true. Closing
                // through the title bar returns false instead.
                window.DialogResult = true;
                window.Close();
            };
            container.Children.Add(okBtn);
            // A null result from ShowDialog is treated as a cancel, so nothing is written.
            if (window.ShowDialog() ?? false)
            {
                var builder = new StringBuilder();
                builder.AppendLine(string.Format("sde {0}", databaseComboBox.SelectedItem));
                builder.AppendLine("ip " + ipTextBox.Text);
                builder.AppendLine("port " + portTextBox.Text);
                builder.AppendLine("ins " + instanceTextBox.Text);
                builder.AppendLine("database " + selectedDatabaseNameTextBox.Text);
                builder.AppendLine("user " + userNameTextBox.Text);
                builder.AppendLine("password " + passwordTextBox.Password);
                builder.AppendLine("version " + versionTextBox.Text);
                var newItem = new StorageItem()
                {
                    Name = ipTextBox.Text + ":" + portTextBox.Text,
                    ModifyDate = DateTime.Now,
                    SourceType = databaseComboBox.SelectedItem.ToString(),
                    Source = builder.ToString()
                };
                var path = System.IO.Path.Combine(
            System.AppDomain.CurrentDomain.BaseDirectory,
            "Configs\\GeoDatabaseReader.xml");
                // Items from an existing file are kept, and a null result from deserializing is
                // treated as an empty list. The old file is deleted before the combined list is
                // written back with the new item last.
                var list = new List<StorageItem>();
                if (System.IO.File.Exists(path))
                {
                    var items = ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(path);
                    if (items != null)
                    {
                        list.AddRange(items);
                    }
                    System.IO.File.Delete(path);
                }
                list.Add(newItem);
                ServiceConfigCommand.SerializeToXml(path, list);
            }
        }
    }
}
