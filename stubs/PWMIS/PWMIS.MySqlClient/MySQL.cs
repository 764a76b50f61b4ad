// Stand-in for PWMIS.DataProvider.Data.MySQL (assembly PWMIS.MySqlClient) of the PWMIS (PDF.NET SOD)
// ORM: MySQL and MariaDB through MySqlConnector.
using System.Data.Common;
using MySqlConnector;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data
{
    public class MySQL : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.MySql;

        protected override DbConnection CreateConnection()
        {
            return new MySqlConnection();
        }

        protected override string QuoteName(string name)
        {
            return "`" + name + "`";
        }
    }
}
