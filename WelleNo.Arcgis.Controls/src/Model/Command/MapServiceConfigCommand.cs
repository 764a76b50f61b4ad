/*
 * Asks the user, in a modal WPF window built in code, for a server, a service name, a layer name
 * and a direct-connection flag. It then records them as a new StorageItem in
 * Configs\ServiceDataReader.xml under the application base directory. Existing entries are read
 * back with XmlDeSerialize and the file is deleted. The old list plus the new entry is then
 * written with SerializeToXml, so the file grows by one entry per confirmed dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    class MapServiceConfigCommand : ServiceConfigCommand
    {
        public MapServiceConfigCommand() : base("MapServer","MapServer")
        {
        }

        public override void Run(StorageItem storageItem)
        {
            Window window = new()
            {
                Title = "添加" + this.Type + "服务器连接",
                Width = 360,
                Height = 270,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            StackPanel sp = new()
            {
                
                Margin = new Thickness(12,6,12,6)
            };
            window.Content = sp;

            sp.Children.Add(new TextBlock { Text = "服务器" ,Margin=new Thickness(12,6,12,6), HorizontalAlignment= HorizontalAlignment.Left });
            TextBox txtServer = new()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(12, 0, 12, 0)
            };
            sp.Children.Add(txtServer);

            sp.Children.Add(new TextBlock { Text = "服务名", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            TextBox txtSevicesName = new()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(12, 0, 12, 0)
            };
            sp.Children.Add(txtSevicesName);

            sp.Children.Add(new TextBlock { Text = "图层名", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            TextBox txtLayerName = new()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(12, 0, 12, 0)
            };
            sp.Children.Add(txtLayerName);
            var chkIsLan = new CheckBox
            {
                Content="直连",
                Margin = new Thickness(12, 6, 12, 6),
            };
            sp.Children.Add(chkIsLan);

            Button btnOk = new()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(12,6,12,6),
                Padding = new Thickness(24,6,24,6),
                Content = "确定",
            };
            // Setting DialogResult to true makes ShowDialog below return true; closing the window
            // any other way gives a result other than true, and nothing is saved.
            btnOk.Click += (sender,args) =>
            {
                window.DialogResult = true;
                window.Close();
            };
            sp.Children.Add(btnOk);

            if (window.ShowDialog() == true)
            {
                // An empty or whitespace-only server name ends the command without reading or
                // writing the file, even though OK was pressed.
                if (string.IsNullOrWhiteSpace(txtServer.Text)) return;

                var filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Configs\ServiceDataReader.xml");
                List<StorageItem> items = new();
                // Old entries are copied into items before the delete, so the rewrite keeps them
                // and appends the new one after them; when no file exists the list starts empty.
                if (File.Exists(filepath))
                {
                    var vs = XmlDeSerialize<List<StorageItem>>(filepath);
                    items.AddRange(vs);
                    File.Delete(filepath);
                }
                // Source becomes one "key value" line per field, e.g. "layer roads", "serviceName
                // base", "isLan False"; an unchecked checkbox and a null IsChecked both give
                // False.
                StringBuilder info = new();
                info.AppendLine("layer " + txtLayerName.Text);
                info.AppendLine("serviceName " + txtSevicesName.Text);
                info.AppendLine("isLan " + (chkIsLan.IsChecked ?? false).ToString());
                StorageItem f = new()
                {
                    Name = txtServer.Text,
                    Source = info.ToString(),
                    SourceType = this.Type,
                    ModifyDate = DateTime.Now,
                };
                // No check is made for an entry with the same server name, so repeating the dialog
                // with the same input adds a duplicate.
                items.Add(f);
                SerializeToXml<List<StorageItem>>(filepath, items);
            }


        }
    }
}
