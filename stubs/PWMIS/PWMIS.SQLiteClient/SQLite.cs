// Stand-in for PWMIS.DataProvider.Data.SQLite (assembly PWMIS.SQLiteClient) of the PWMIS (PDF.NET SOD)
// ORM: SQLite through System.Data.SQLite.
using System.Data.Common;
using System.Data.SQLite;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data
{
    public class SQLite : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.SQLite;

        protected override DbConnection CreateConnection()
        {
            return new SQLiteConnection();
        }
    }
}
