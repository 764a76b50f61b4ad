/*
 * Code-behind for a database connection dialog, plus a converter between DBMSType values and
 * integer indices. The dialog closes itself when a bool message with the token
 * "DatabaseConnection" arrives through the DevExpress default messenger. The converter maps six
 * DBMSType members to 0 through 5, and back again, with UNKNOWN as 0.
 */
using System;
using DevExpress.Mvvm;
using System.Windows;
using DevExpress.Xpf.Editors;
using System.Windows.Controls;
using System.Windows.Data;
using PWMIS.Common;
using System.Globalization;

namespace WelleNo.Business.View
{
    /// <summary>
    /// DatabaseConnectionPage.xaml 的交互逻辑
    /// </summary>
    public partial class DatabaseConnectionPage
    {
        public DatabaseConnectionPage()
        {
            InitializeComponent();

            // The lambda ignores the bool payload, so true and false messages both close the
            // dialog.
            Messenger.Default.Register<bool>(this, "DatabaseConnection", m =>
            {
                Close();
            });
        }
    }

    public class DBMSTypeToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DBMSType) value)
            {
                case DBMSType.UNKNOWN:
                    return 0;
                case DBMSType.PostgreSQL:
                    return 1;
                case DBMSType.SQLite:
                    return 2;
                case DBMSType.DB2:
                    return 3;
                case DBMSType.SqlServer:
                    return 4;
                case DBMSType.Access:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The cast throws unless the bound value is a boxed int; for example 4 gives SqlServer,
        /// while 7 or -1 gives UNKNOWN.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((int) value)
            {
                case 0:
                    return DBMSType.UNKNOWN;
                case 1:
                    return DBMSType.PostgreSQL;
                case 2:
                    return DBMSType.SQLite;
                case 3:
                    return DBMSType.DB2;
                case 4:
                    return DBMSType.SqlServer;
                case 5:
                    return DBMSType.Access;
                default:
                    return DBMSType.UNKNOWN;
            }
        }
    }
}
