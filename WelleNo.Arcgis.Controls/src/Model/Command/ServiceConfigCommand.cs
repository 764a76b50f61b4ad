/*
 * Adds a server connection through a two-field dialog and saves it to
 * Configs\ServiceDataReader.xml. It also provides the static XML read and write helpers that the
 * other configuration commands call. Run reads any existing list, deletes the file, appends the
 * new item and writes the whole list back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// 服务配置信息
    /// </summary>
    internal class ServiceConfigCommand : StorageItemCommand
    {
        public ServiceConfigCommand(string name, string tooltip) : base(name, tooltip) { }

        public override StorageItemCommandParameterSource ParameterSource => StorageItemCommandParameterSource.None;

        public override void Run(StorageItem storageItem)
        {
            // Type is inherited; it appears in the title and becomes the saved item's SourceType.
            var window = new Window()
            {
                Title = "添加" + Type + "服务器连接",
                Width = 360,
                Height = 190,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var container = new StackPanel() { Margin = new Thickness(12, 6, 12, 6) };
            window.Content = container;
            container.Children.Add(new TextBlock() { Text = "服务器", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var serverTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(serverTextBox);
            container.Children.Add(new TextBlock() { Text = "图层名", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
            var serviceNameTextBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
            container.Children.Add(serviceNameTextBox);
            var okBtn = new Button()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(12, 6, 12, 6),
                Padding = new Thickness(24, 6, 24, 6),
                Content = "确定"
            };
            // OK does no validation. A blank server is handled after the dialog closes, where
            // nothing is saved.
            okBtn.Click += (sender, args) =>
            {
                window.DialogResult = true;
                window.Close();
            };
            container.Children.Add(okBtn);
            // Saving needs both a confirmed close (a null result counts as cancel) and a non-blank
            // server name.
            if ((window.ShowDialog() ?? false) && !string.IsNullOrWhiteSpace(serverTextBox.Text))
            {
                var path = System.IO.Path.Combine(
                    System.AppDomain.CurrentDomain.BaseDirectory,
                    "Configs\\ServiceDataReader.xml");
                var list = new List<StorageItem>();
                if (System.IO.File.Exists(path))
                {
                    var items = XmlDeSerialize<List<StorageItem>>(path);
                    list.AddRange(items);
                    System.IO.File.Delete(path);
                }
                // Source holds the text "layer " plus the layer name. For example, entering
                // "roads" gives "layer roads", and an empty layer name gives "layer ".
                var newItem = new StorageItem()
                {
                    Name = serverTextBox.Text,
                    Source = "layer " + serviceNameTextBox.Text,
                    SourceType = Type,
                    ModifyDate = DateTime.Now
                };
                list.Add(newItem);
                SerializeToXml(path, list);
            }
        }

        /// <summary>
        /// Creates the parent directory when it is missing. If access is denied, a message box is
        /// shown and nothing is written. Other exceptions propagate to the caller.
        /// </summary>
        public static void SerializeToXml<T>(string filePath, T data)
        {
            var dir = System.IO.Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (UnauthorizedAccessException)
                {
                    System.Windows.MessageBox.Show("权限不足无法写入文件保存");
                    return;
                }
            }
            // FileMode.Create creates the file or truncates an existing one, so the file holds
            // only the data passed in.
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var sw = new System.IO.StreamWriter(fs);
                var xz = new System.Xml.Serialization.XmlSerializer(typeof(T));
                xz.Serialize(sw, data);
                fs.Flush();
            }
        }

        /// <summary>
        /// Reads the whole file as text, re-encodes it as UTF-8 in memory, and deserializes it as
        /// T. DTD processing is prohibited and there is no resolver, so external entities are not
        /// loaded. A missing file or malformed XML throws to the caller.
        /// </summary>
        public static T XmlDeSerialize<T>(string filePath)
        {
            string strContent = string.Empty;
            T xmlConvertor;
            using (StreamReader srReader = new StreamReader(filePath))
            {
                strContent = srReader.ReadToEnd();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (Stream reader = new MemoryStream(Encoding.UTF8.GetBytes(strContent)))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                xmlConvertor = (T)serializer.Deserialize(xmlReader);
            }
            return xmlConvertor;
        }
    }
}
