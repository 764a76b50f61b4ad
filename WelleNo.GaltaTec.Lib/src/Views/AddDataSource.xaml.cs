/*
 * A themed window for entering a data source, either a new one or an existing DataSourceModel and
 * SysDatasource pair shown under the localized UpdateString title. Each constructor sets its own
 * AddDataSourceViewModel as DataContext and closes the window when a bool message with the
 * AddDataSource token arrives through the default Messenger. When the language is not Chinese, a
 * layout handler swaps the property grid's Chinese labels for English. StringToStringConverter
 * turns internal data source type names into display names and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using DevExpress.Mvvm;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;
using DevExpress.Xpf.Printing;
using WelleNo.Document;
using WelleNo.Controls;
using WelleNo.Plugin;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// AddDataSource.xaml 的交互逻辑
    /// </summary>
    public partial class AddDataSource : DevExpress.Xpf.Core.ThemedWindow
    {
        public AddDataSource()
        {

            InitializeComponent();
            DataContext = new AddDataSourceViewModel();
            // The bool payload is ignored, so any bool sent with the AddDataSource token closes
            // this window, whether it is true or false.
            DevExpress.Mvvm.Messenger.Default.Register<bool>(this, "AddDataSource", m =>
            {
                this.Close();
            });
        }
        public AddDataSource(DataSourceModel model, WelleNo.DbModels.SysDatasource data)
        {
            InitializeComponent();
            this.Title = AppHost.Current.PluginProvider.Get<ILocalization>().GetString("UpdateString");
            DataContext = new AddDataSourceViewModel(model, data);
            Messenger.Default.Register<bool>(this, "AddDataSource", m =>
            {
                this.Close();
            });

        }

        /// <summary>
        /// 将对话框中的文本转英文
        /// </summary>
        private void StackPanel_LayoutUpdated(object sender, EventArgs e)
        {
            // Returns early when the current language name contains zh, which leaves the Chinese
            // labels in place.
            if (AppHost.Current.PluginProvider.Get<ILocalization>().CurrentLanguageName.Contains("zh"))
                return;
            var propertyGrid = this.GetChildren<UserControlPropertyGrid>().FirstOrDefault();
            // Only texts equal to one of the listed labels are changed. Once replaced, a label no
            // longer matches, so the repeated layout passes leave it alone, while grid labels that
            // appear later still get translated.
            foreach (var textBlock in propertyGrid.GetChildren<TextBlock>())
            {
                if (textBlock.Text == "服务器IP")
                {
                    textBlock.Text = "Server IP";
                }
                else if (textBlock.Text == "端 口")
                {
                    textBlock.Text = "Port";
                }
                else if (textBlock.Text == "数据库名")
                {
                    textBlock.Text = "Data Storage Name";
                }
                else if (textBlock.Text == "用户名")
                {
                    textBlock.Text = "User Name";
                }
                else if (textBlock.Text == "密 码" || textBlock.Text == "用户密码")
                {
                    textBlock.Text = "Password";
                }
                else if (textBlock.Text == "文件路径")
                {
                    textBlock.Text = "File Path";
                }
                else if (textBlock.Text == "是否为默认数据源")
                {
                    textBlock.Text = "Default data source";
                }

            }

            // Content as string yields null for non-string content, so only a button whose content
            // is exactly the Chinese select label becomes Select. If no such button is found, the
            // grid is left as it is.
            var button = propertyGrid.GetChildren<Button>().FirstOrDefault(p => p.Content as string == "点击选择");
            if (button != null)
                button.Content = "Select";
        }
    }

    /// <summary>
    /// 窗口中 数据源类型转换
    /// </summary>
    public class StringToStringConverter : IValueConverter
    {
        /// <summary>
        /// value must be a List&lt;string&gt;. ToList makes a copy, so the bound source list keeps
        /// its internal names. For example, [OracleSde, Custom] yields [Oracle, Custom], because
        /// unknown names are kept by the default branch.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<String> list = (List<String>)value;
            list = list.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i])
                {
                    case "PostgreSqlSde": list[i] = "PostgreSql"; break;
                    case "OracleSde": list[i] = "Oracle"; break;
                    case "SqlServerSde": list[i] = "SqlServer"; break;
                    case "MDB": list[i] = "MDB个人地理数据库"; break;
                    case "GDB": list[i] = "GDB文件地理数据库"; break;
                    case "SharedFolders": list[i] = "共享文件夹"; break;
                    default: list[i] = list[i]; break;
                }
            }
            return list;
        }
        /// <summary>
        /// Reverses Convert's table, for example turning Oracle back into OracleSde. Unlike
        /// Convert, it edits the incoming list in place and returns that same instance.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<String> list = (List<String>)value;
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i])
                {
                    case "PostgreSql": list[i] = "PostgreSqlSde"; break;
                    case "Oracle": list[i] = "OracleSde"; break;
                    case "SqlServer": list[i] = "SqlServerSde"; break;
                    case "MDB个人地理数据库": list[i] = "MDB"; break;
                    case "GDB文件地理数据库": list[i] = "GDB"; break;
                    case "共享文件夹": list[i] = "SharedFolders"; break;
                    default: list[i] = list[i]; break;

                }
            }
            return list;
        }
    }
}
