// Stand-in for PWMIS.DataProvider.Data.Access of the PWMIS (PDF.NET SOD) ORM: Access through the
// framework's System.Data.OleDb; Access SQL has no paging clause, so pages are cut while reading.
using System.Data.Common;
using System.Data.OleDb;
using PWMIS.Common;

namespace PWMIS.DataProvider.Data
{
    public class Access : AdoHelper
    {
        public override DBMSType CurrentDBMSType => DBMSType.Access;

        protected override DbConnection CreateConnection()
        {
            return new OleDbConnection();
        }

        protected internal override string QuoteName(string name)
        {
            return "[" + name + "]";
        }

        protected internal override string PageSql(string sql, bool ordered, int skip, int take)
        {
            return null;
        }
    }
}
