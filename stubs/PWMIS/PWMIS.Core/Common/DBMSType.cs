// Stand-in for PWMIS.Common.DBMSType of the PWMIS (PDF.NET SOD) ORM: the database kinds.
namespace PWMIS.Common
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DBMSType
    {
        Access,
        SqlServer,
        SqlServerCe,
        Oracle,
        DB2,
        Sysbase,
        MySql,
        SQLite,
        PostgreSQL,
        UNKNOWN = 999
    }
}
