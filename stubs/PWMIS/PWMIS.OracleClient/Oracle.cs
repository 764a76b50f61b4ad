// Stand-in for PWMIS.DataProvider.Data.OracleDataAccess.Oracle (assembly PWMIS.OracleClient) of the
// PWMIS (PDF.NET SOD) ORM: Oracle SQL (":" parameters, OFFSET/FETCH paging) over a connection that
// cannot connect, since no Oracle client for .NET Framework is available.
using System.Data.Common;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data.OracleDataAccess
{
    public class Oracle : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.Oracle;

        protected override DbConnection CreateConnection()
        {
            return new OracleUnavailableConnection();
        }

        protected override string ParameterPrefix => ":";

        protected override string PageSql(string sql, bool ordered, int skip, int take)
        {
            return sql + " OFFSET " + skip + " ROWS FETCH NEXT " + take + " ROWS ONLY";
        }
    }
}
