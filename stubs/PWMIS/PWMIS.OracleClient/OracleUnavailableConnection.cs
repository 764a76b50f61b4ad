// Stand-in for the Oracle ADO.NET connection used by the PWMIS Oracle provider: no Oracle client for
// .NET Framework is available here, so opening it fails with that message.
using System;
using System.Data;
using System.Data.Common;

namespace PWMIS.DataProvider.Data.OracleDataAccess
{
    internal class OracleUnavailableConnection : DbConnection
    {
        private const string Message = "Oracle 客户端不可用：本构建没有 .NET Framework 的 Oracle 数据提供程序，无法连接 Oracle";

        public override string ConnectionString { get; set; }
        public override string Database => "";
        public override string DataSource => "";
        public override string ServerVersion => "";
        public override ConnectionState State => ConnectionState.Closed;

        public override void Open() => throw new NotSupportedException(Message);
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException(Message);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException(Message);
        protected override DbCommand CreateDbCommand() => throw new NotSupportedException(Message);
    }
}
