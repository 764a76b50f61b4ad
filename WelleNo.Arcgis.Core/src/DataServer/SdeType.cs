/*
 * Lists SDE database kinds; FromSde passes a member's name to ConnectToRemoteSde as its type.
 */
namespace WelleNo.Arcgis.Core.DataServer
{
    /// <summary>
    /// SDE数据库类型
    /// </summary>
    public enum SdeType
    {
        OracleSde = 0,
        PostgreSqlSde = 1,
        SqlServerSde = 2,
        Null = 3
    }
}
