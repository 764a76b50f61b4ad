/*
 * Numbers each kind of data source the business layer distinguishes, 0 to 16 in declaration order,
 * with UNKNOWN placed apart at 999 so that no real kind shares its value.
 */
namespace WelleNo.Business
{
    enum DataSourceType
    {
        /// <summary>
        /// 操作SDE空间数据库
        /// </summary>
        PostgreSqlSde = 0,
        OracleSde = 1,
        SqlServerSde = 2,
        MDB = 3,
        GDB = 4,
        SpatiaLite = 5,
        PostGIS = 6,
        Oracle = 7,
        SqlServer = 8,
        Access = 9,
        MySql = 10,
        SQLite = 11,
        PostgreSql = 12,
        FTP = 13,
        SharedFolders = 14,
        MangoDb = 15,
        HBase=16,

        UNKNOWN = 999,
    }
}
