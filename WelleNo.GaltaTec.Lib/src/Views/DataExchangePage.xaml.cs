/*
 * A window bound to a DataExchangeViewModel that, when closed, points the SQLite default back to
 * the configured database path.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;
using System;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// DataExchangePage.xaml 的交互逻辑
    /// </summary>
    public partial class DataExchangePage : ThemedWindow
    {
        public DataExchangePage(DataExchangeViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
        private void DataExchangeView_Closed(object sender, EventArgs e)
        {
            // Resets the SQLite default to the path taken from the default connection info,
            // whatever the exchange changed while the window was open.
            DataExchangeHelper.SetSqliteDefault(DefaultSqliteDbSourceExtension.GetDbConnectionInfo().DbPath);
        }
    }
}
