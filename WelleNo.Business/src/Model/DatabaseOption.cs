/*
 * Offers one call per database kind (SQLite, Oracle, SQL Server, PostgreSQL, MySQL). Each call
 * fills a new DatabaseConnectionViewModel with that kind and its connection fields and then calls
 * SaveEvent. Calls share no state: each builds its own view model, so only the fields of the
 * chosen kind are set on it.
 */
using PWMIS.Common;
using WelleNo.Business.ViewModel;

namespace WelleNo.Business.Model
{
    public class DatabaseOption
    {
       
        public void UseSqlite(string filePath)
        {
            var vm = new DatabaseConnectionViewModel();
            vm.ConnectInfo.DbType = DBMSType.SQLite;
            vm.SqliteInfo.DbPath = filePath;
            vm.SaveEvent();
        }
        /// <summary>
        /// Oracle is addressed by SID rather than by a database name, and the port, like every port
        /// here, is stored as text.
        /// </summary>
        public void UseOracle(string ip, int port, string loginName, string passwd, string sid)
        {
            var vm = new DatabaseConnectionViewModel();
            vm.ConnectInfo.DbType = DBMSType.Oracle;
            vm.OracleInfo.DbServer = ip;
            vm.OracleInfo.DbPort = port.ToString();
            vm.OracleInfo.DbSid = sid;
            vm.OracleInfo.DbPwd = passwd;
            vm.OracleInfo.DbUser = loginName;
            vm.SaveEvent();
        }
        /// <summary>
        /// No port is taken for SQL Server, so none is written to SqlServerInfo.
        /// </summary>
        public void UseSqlServer(string ip, string dbName, string loginName, string passwd)
        {
            var vm = new DatabaseConnectionViewModel();
            vm.ConnectInfo.DbType = DBMSType.SqlServer;
            vm.SqlServerInfo.DbServer = ip;
            vm.SqlServerInfo.DbName = dbName;
            vm.SqlServerInfo.DbPwd = passwd;
            vm.SqlServerInfo.DbUser = loginName;
            vm.SaveEvent();
        }
        /// <summary>
        /// PostgreSQL and MySQL take the same five values and fill their info blocks the same way.
        /// </summary>
        public void UsePostgreSql(string ip,int port, string dbName, string loginName, string passwd)
        {
            var vm = new DatabaseConnectionViewModel();
            vm.ConnectInfo.DbType = DBMSType.PostgreSQL;
            vm.PostgreSQLInfo.DbServer = ip;
            vm.PostgreSQLInfo.DbName = dbName;
            vm.PostgreSQLInfo.DbPwd = passwd;
            vm.PostgreSQLInfo.DbUser = loginName;
            vm.PostgreSQLInfo.DbPort = port.ToString();
            vm.SaveEvent();
        }
        public void UseMySql(string ip, int port, string dbName, string loginName, string passwd)
        {
            var vm = new DatabaseConnectionViewModel();
            vm.ConnectInfo.DbType = DBMSType.MySql;
            vm.MySqlInfo.DbServer = ip;
            vm.MySqlInfo.DbName = dbName;
            vm.MySqlInfo.DbPwd = passwd;
            vm.MySqlInfo.DbUser = loginName;
            vm.MySqlInfo.DbPort = port.ToString();
            vm.SaveEvent();
        }
    }
}
