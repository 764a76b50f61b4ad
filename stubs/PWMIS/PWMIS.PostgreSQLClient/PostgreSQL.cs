// Stand-in for PWMIS.DataProvider.Data.PostgreSQL (assembly PWMIS.PostgreSQLClient) of the PWMIS
// (PDF.NET SOD) ORM: PostgreSQL through Npgsql.
using System.Data.Common;
using Npgsql;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data
{
    public class PostgreSQL : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.PostgreSQL;

        protected override DbConnection CreateConnection()
        {
            return new NpgsqlConnection();
        }
    }
}
