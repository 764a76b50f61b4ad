// Stand-in for PWMIS.DataProvider.Data.AdoHelper of the PWMIS (PDF.NET SOD) ORM: the database access
// object that each provider class derives from.
namespace PWMIS.DataProvider.Data
{
    /// <summary>
    /// 数据访问助手
    /// </summary>
    public abstract class AdoHelper : CommonDB
    {
    }
}
