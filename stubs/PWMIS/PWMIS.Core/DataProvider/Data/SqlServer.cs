// Stand-in for PWMIS.DataProvider.Data.SqlServer of the PWMIS (PDF.NET SOD) ORM: SQL Server through
// the framework's System.Data.SqlClient.
using System.Data.Common;
using System.Data.SqlClient;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data
{
    public class SqlServer : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.SqlServer;

        protected override DbConnection CreateConnection()
        {
            return new SqlConnection();
        }

        protected internal override string QuoteName(string name)
        {
            return "[" + name + "]";
        }

        protected internal override string PageSql(string sql, bool ordered, int skip, int take)
        {
            return sql + (ordered ? "" : " ORDER BY (SELECT NULL)") + " OFFSET " + skip + " ROWS FETCH NEXT " + take + " ROWS ONLY";
        }
    }
}
