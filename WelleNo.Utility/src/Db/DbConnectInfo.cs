/*
 * Holds the settings that DbHelper.GetAdoHelper turns into a connection string. Which properties
 * matter depends on DbType: Access and SQLite read DbPath and DbPwd, and Oracle reads DbServer,
 * DbPort and DbSid.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WelleNo.Utility.Db
{
    public class DbConnectInfo
    {

        /// <summary>
        /// Category and Description label each property when shown in a property grid, and all
        /// eight share one category.
        /// </summary>
        [DataMember(Order = 2)]
        [Category("数据库连接")]
        [Description("数据库名称")]
        public string DbName { get; set; }
        /// <summary>
        /// Asks a property grid to mask this value while it is edited.
        /// </summary>
        [PasswordPropertyText(true)]
        [DataMember(Order = 3)]
        [Category("数据库连接")]
        [Description("数据库密码")]
        public string DbPwd { get; set; }
        [DataMember(Order = 4)]
        [Category("数据库连接")]
        [Description("数据库路径")]
        public string DbPath { get; set; }
        [DataMember(Order = 5)]
        [Category("数据库连接")]
        [Description("数据库主机地址")]
        public string DbServer { get; set; }
        [DataMember(Order = 6)]
        [Category("数据库连接")]
        [Description("数据库实例名")]
        public string DbSid { get; set; }
        [DataMember(Order = 7)]
        [Category("数据库连接")]
        [Description("数据库连接用户名")]
        public string DbUser { get; set; }
        [DataMember(Order = 8)]
        [Category("数据库连接")]
        [Description("数据库端口")]
        public string DbPort { get; set; }

        [DataMember(Order = 1)]
        [Category("数据库连接")]
        [Description("数据库类型")]
        public PWMIS.Common.DBMSType DbType { get; set; }

    }
}
