/*
 * Maps one row of the Check_Group table onto an entity for a check-group user. The base class
 * holds the six column values under lowercase string keys, while the C# properties that wrap them
 * use capitalised names. The constructor sets "id" as the key, and SetFieldNames lists the same
 * keys the accessors use.
 */
using System;
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 检查组用户表
    /// </summary>	
    [Serializable]
    [SystemLogInfo("检查组用户表")]
    public partial class CheckGroup:EntityBase
    {
        #region 构造函数
        /// <summary>
        /// The primary-key string "id" matches the key inside the Id property, not the property's
        /// own capitalised name.
        /// </summary>
        public CheckGroup()
        {
           this.TableName= "Check_Group";
           this.Schema="";
           this.EntityMap=PWMIS.Common.EntityMapType.Table;
           this.PrimaryKeys.Add("id");
        }
        #endregion

        #region 公共属性 

        /// <summary>
        /// 编号 (对应的内部属性为：id )，字符串,36Char，主键，非空。
        /// </summary>
        public string Id
        {
            get
            {
                return this.getProperty<string>("id");
            }
            set
            {
                this.setProperty("id" , value, 36);
            }
        }

        /// <summary>
        /// 姓名 (对应的内部属性为：name )，字符串,50Char，非空。
        /// </summary>
        public string Name
        {
            get
            {
                return this.getProperty<string>("name");
            }
            set
            {
                this.setProperty("name" , value, 50);
            }
        }

        /// <summary>
        /// 联系方式 (对应的内部属性为：phone )，字符串,16Char，非空。
        /// </summary>
        public string Phone
        {
            get
            {
                return this.getProperty<string>("phone");
            }
            set
            {
                this.setProperty("phone" , value, 16);
            }
        }

        /// <summary>
        /// 角色代码 (对应的内部属性为：rolecode )，整数(32位)，非空。
        /// </summary>
        public int Rolecode
        {
            get
            {
                return this.getProperty<int>("rolecode");
            }
            set
            {
                // Rolecode is a 32-bit int, and its setter passes no length, unlike the string
                // columns.
                this.setProperty("rolecode" , value);
            }
        }

        /// <summary>
        /// 工区 (对应的内部属性为：affiliation )，字符串,32Char，非空。
        /// </summary>
        public string Affiliation
        {
            get
            {
                return this.getProperty<string>("affiliation");
            }
            set
            {
                this.setProperty("affiliation" , value, 32);
            }
        }

        /// <summary>
        /// 密码 (对应的内部属性为：password )，字符串,255Char，非空。
        /// </summary>
        public string Password
        {
            get
            {
                return this.getProperty<string>("password");
            }
            // The value is passed to setProperty as given, with a length of 255. This class
            // applies no transformation to it.
            set
            {
                this.setProperty("password" , value, 255);
            }
        }
        #endregion

        protected override void SetFieldNames()
        {
            // The keys are the lowercase strings used by the accessors above. For example,
            // Rolecode reads and writes "rolecode", and Affiliation reads and writes
            // "affiliation".
            this.PropertyNames = new string[]{"id" , "name" , "phone" , "rolecode" , "affiliation" , "password" } ;
        }
    }
}
