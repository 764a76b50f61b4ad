// Stand-in for PWMIS.DataProvider.Adapter.MyDB of the PWMIS (PDF.NET SOD) ORM: makes a provider's
// database access object from its type name ("Class,Assembly") and a connection string.
using System;
using PWMIS.DataProvider.Data;

namespace PWMIS.DataProvider.Adapter
{
    public class MyDB
    {
        /// <summary>
        /// 根据提供程序类型名称（"类名,程序集名"）和连接字符串创建数据访问对象
        /// </summary>
        public static AdoHelper GetDBHelperByProviderString(string providerType, string connectionString)
        {
            var type = Type.GetType(providerType, false);
            if (type == null)
                throw new InvalidOperationException($"找不到数据访问提供程序 {providerType}");
            var helper = (AdoHelper)Activator.CreateInstance(type);
            helper.ConnectionString = connectionString;
            return helper;
        }
    }
}
