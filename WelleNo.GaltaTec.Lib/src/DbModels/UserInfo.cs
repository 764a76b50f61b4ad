/*
 * Maps rows of the UserInfo table onto PWMIS entity objects. Each row holds a user's id, name,
 * phone, role, team, login name, password, gender, email, WeChat id and affiliation. Every
 * property reads and writes its column through a key string listed in PropertyNames and passes its
 * own length to setProperty. Most properties carry the Ignore attribute from
 * WelleNo.Document.Attributes.Common. UserName, PhoneNumber and UserRole do not. UserId and Team
 * also carry Utility.AllowEmpty.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.Document.Attributes.Common;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("用户信息表")]
    public class UserInfo : EntityBase
    {
        public UserInfo()
        {
            // Key column "user_id" backs UserId.
            this.TableName = "UserInfo";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("user_id");
			
        }
		protected override void SetFieldNames()
        {
            // Eleven columns, all keyed in lower case.
            this.PropertyNames = new string[]{"user_id","username","phone_number","userrole","team","login_name","password","gender","email","weixin","affiliation" };
        }
        protected override string[] SetFieldDescriptions()
        {
            // Returns four empty descriptions for the base class.
            return new string[]{"","","","" };
        }
        #region 属性
        /// <summary>
        /// 用户ID
        /// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        [Utility.AllowEmpty]
        public string UserId
        {
            // Carries both Ignore and Utility.AllowEmpty, like Team. The id is stored with a
            // length of 50.
            get { return this.getProperty<string>("user_id"); }
            set { this.setProperty("user_id", value, 50);}
        }
		/// <summary>
		/// 用户名
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public string UserName
        {
            get { return this.getProperty<string>("username"); }
            set { this.setProperty("username", value, 50);}
        }
		/// <summary>
		/// 手机号
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public string PhoneNumber
        {
            get { return this.getProperty<string>("phone_number"); }
            // Phone number is stored with a length of 11, the shortest limit in this class.
            set { this.setProperty("phone_number", value, 11);}
        }
		/// <summary>
		/// 用户角色
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		public string UserRole
        {
            get { return this.getProperty<string>("userrole"); }
            // Role is kept as free text of length 50, not as a numeric code.
            set { this.setProperty("userrole", value, 50);}
        }
		/// <summary>
		/// 用户小组
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        [Utility.AllowEmpty]
        public string Team
        {
            get { return this.getProperty<string>("team"); }
            // The team is held as a string here, whereas the deployment entity stores its sampling
            // team as an integer.
            set { this.setProperty("team", value, 50);}
        }
		/// <summary>
		/// 用户登录名
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string LoginName
        {
            get { return this.getProperty<string>("login_name"); }
            // Login name and password are both plain string columns with a length of 50.
            set { this.setProperty("login_name", value, 50);}
        }
		/// <summary>
		/// 密码
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string Password
        {
            get { return this.getProperty<string>("password"); }
            set { this.setProperty("password", value, 50);}
        }
		/// <summary>
		/// 性别
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string Gender
        {
            get { return this.getProperty<string>("gender"); }
            // Gender is stored with a length of 10.
            set { this.setProperty("gender", value, 10);}
        }
		/// <summary>
		/// 邮箱
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string Email
        {
            get { return this.getProperty<string>("email"); }
            // Email is stored with a length of 30.
            set { this.setProperty("email", value, 30);}
        }
		/// <summary>
		/// 微信
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string Weixin
        {
            get { return this.getProperty<string>("weixin"); }
            // WeChat id is stored with a length of 50.
            set { this.setProperty("weixin", value, 50);}
        }
        /// <summary>
        /// 单位
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Ignore]
        public string Affiliation
        {
            get { return this.getProperty<string>("affiliation"); }
            // Affiliation is stored with a length of 32, shorter than the 255 that ItemInfo uses
            // for its own Affiliation column.
            set { this.setProperty("affiliation", value, 32);}
        }

        #endregion

        #region 扩展属性

        #endregion
    }

}
