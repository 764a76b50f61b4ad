/*
 * Maps sys_userinfo, the widest entity here, with twenty-nine columns covering identity, contact
 * details, login name and password, key material, device and ukey strings, status, direct
 * department, sort order and creation data. The constructor binds the instance to that table with
 * id as its only key. Each property stores its value in the base class under its column name.
 * String setters pass their declared nvarchar width, while the datetime, tinyint and smallint
 * setters pass none. SetFieldNames lists the twenty-nine columns and SetFieldDescriptions returns
 * twenty-nine slots, so adding or removing a column means changing the property, both arrays and
 * their shared order together.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_userinfo）
	/// </summary>
	[Serializable]
	public class SysUserinfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysUserinfo()
		{	    
			TableName="sys_userinfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// rel_organ_user.userid and sys_loginfo.userid are sized to this same 36 width.
			PrimaryKeys.Add("id");
			
		}
		
		/// <summary>	
        /// 主键：关联表里面引用的ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>id</MapingInfo>
		public string Id
		{
		    get {return this.getProperty<string>("id");}
		    set {this.setProperty("id",value,36);}
		}	
		
		/// <summary>	
        /// 第三方编号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>usercode</MapingInfo>
		public string Usercode
		{
		    get {return this.getProperty<string>("usercode");}
		    // usercode is 36 wide, the same as id.
		    set {this.setProperty("usercode",value,36);}
		}	
		
		/// <summary>	
        /// 所属区域	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>district</MapingInfo>
		public string District
		{
		    get {return this.getProperty<string>("district");}
		    // district here is 36 wide, while sys_organinfo's district is 50, so a value that fits
		    // there can be too long here.
		    set {this.setProperty("district",value,36);}
		}	
		
		/// <summary>	
        /// 地址	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>address</MapingInfo>
		public string Address
		{
		    get {return this.getProperty<string>("address");}
		    set {this.setProperty("address",value,200);}
		}	
		
		/// <summary>	
        /// 身份证地址	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>cardaddress</MapingInfo>
		public string Cardaddress
		{
		    get {return this.getProperty<string>("cardaddress");}
		    // cardaddress has the same 200 width as address above.
		    set {this.setProperty("cardaddress",value,200);}
		}	
		
		/// <summary>	
        /// 设备编号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>devicestring</MapingInfo>
		public string Devicestring
		{
		    get {return this.getProperty<string>("devicestring");}
		    set {this.setProperty("devicestring",value,100);}
		}	
		
		/// <summary>	
        /// 学历类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>education</MapingInfo>
		public string Education
		{
		    // education is free text of up to 100 characters, while Qua further down is a tinyint;
		    // both exist on the entity and are set independently.
		    get {return this.getProperty<string>("education");}
		    set {this.setProperty("education",value,100);}
		}	
		
		/// <summary>	
        /// 电子邮件	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>email</MapingInfo>
		public string Email
		{
		    get {return this.getProperty<string>("email");}
		    set {this.setProperty("email",value,100);}
		}	
		
		/// <summary>	
        /// 民族	
		///</summary>	
		///<MapingInfo DBType="nvarchar(30)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>ethnicity</MapingInfo>
		public string Ethnicity
		{
		    get {return this.getProperty<string>("ethnicity");}
		    set {this.setProperty("ethnicity",value,30);}
		}	
		
		/// <summary>	
        /// 入职时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>jointime</MapingInfo>
		public DateTime Jointime
		{
		    // The DateTime columns jointime, registtime and createtime all pass no width.
		    get {return this.getProperty<DateTime>("jointime");}
		    set {this.setProperty("jointime",value);}
		}	
		
		/// <summary>	
        /// 登录账户	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>loginname</MapingInfo>
		public string Loginname
		{
		    get {return this.getProperty<string>("loginname");}
		    // loginname allows 100 characters.
		    set {this.setProperty("loginname",value,100);}
		}	
		
		/// <summary>	
        /// 网络唯一编号500	
		///</summary>	
		///<MapingInfo DBType="nvarchar(500)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>netunid</MapingInfo>
		public string Netunid
		{
		    get {return this.getProperty<string>("netunid");}
		    // netunid passes 500, the same figure given in its summary.
		    set {this.setProperty("netunid",value,500);}
		}	
		
		/// <summary>	
        /// 联系电话	
		///</summary>	
		///<MapingInfo DBType="nvarchar(50)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>phone</MapingInfo>
		public string Phone
		{
		    get {return this.getProperty<string>("phone");}
		    // phone allows 50 characters.
		    set {this.setProperty("phone",value,50);}
		}	
		
		/// <summary>	
        /// 职位	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>positional</MapingInfo>
		public string Positional
		{
		    get {return this.getProperty<string>("positional");}
		    set {this.setProperty("positional",value,100);}
		}	
		
		/// <summary>	
        /// 用户私钥	
		///</summary>	
		///<MapingInfo DBType="nvarchar(800)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>privatekey</MapingInfo>
		public string Privatekey
		{
		    get {return this.getProperty<string>("privatekey");}
		    // At 800, privatekey is the widest capped column on this entity, and publickey below
		    // is 500; both are plain strings, with no encoding applied in this class.
		    set {this.setProperty("privatekey",value,800);}
		}	
		
		/// <summary>	
        /// 用户公钥	
		///</summary>	
		///<MapingInfo DBType="nvarchar(500)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>publickey</MapingInfo>
		public string Publickey
		{
		    get {return this.getProperty<string>("publickey");}
		    set {this.setProperty("publickey",value,500);}
		}	
		
		/// <summary>	
        /// 姓名	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>realname</MapingInfo>
		public string Realname
		{
		    get {return this.getProperty<string>("realname");}
		    set {this.setProperty("realname",value,200);}
		}	
		
		/// <summary>	
        /// 学历	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>qua</MapingInfo>
		public short Qua
		{
		    // qua reads a tinyint as short.
		    get {return this.getProperty<short>("qua");}
		    set {this.setProperty("qua",value);}
		}	
		
		/// <summary>	
        /// 注册时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>registtime</MapingInfo>
		public DateTime Registtime
		{
		    get {return this.getProperty<DateTime>("registtime");}
		    set {this.setProperty("registtime",value);}
		}	
		
		/// <summary>	
        /// 身份证类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>cardtype</MapingInfo>
		public string Cardtype
		{
		    get {return this.getProperty<string>("cardtype");}
		    set {this.setProperty("cardtype",value,36);}
		}	
		
		/// <summary>	
        /// 身份证号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>cardno</MapingInfo>
		public string Cardno
		{
		    get {return this.getProperty<string>("cardno");}
		    // cardno and cardtype share width 36.
		    set {this.setProperty("cardno",value,36);}
		}	
		
		/// <summary>	
        /// Ukey序列号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>ukeystring</MapingInfo>
		public string Ukeystring
		{
		    get {return this.getProperty<string>("ukeystring");}
		    // ukeystring allows 100 characters, the same as devicestring.
		    set {this.setProperty("ukeystring",value,100);}
		}	
		
		/// <summary>	
        /// 登录密码	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>userpassword</MapingInfo>
		public string Userpassword
		{
		    get {return this.getProperty<string>("userpassword");}
		    // The password column passes 100, its nvarchar width, and this class stores whatever
		    // string it is given.
		    set {this.setProperty("userpassword",value,100);}
		}	
		
		/// <summary>	
        /// 性别0帅哥、1美女、2保密	
		///</summary>	
		///<MapingInfo DBType="nvarchar(4)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>usersex</MapingInfo>
		public string Usersex
		{
		    get {return this.getProperty<string>("usersex");}
		    // usersex is text capped at 4 characters, not a numeric code, even though its summary
		    // lists 0, 1 and 2; a caller stores "0" rather than 0.
		    set {this.setProperty("usersex",value,4);}
		}	
		
		/// <summary>	
        /// 排序	
		///</summary>	
		///<MapingInfo DBType="smallint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public short Sortvalue
		{
		    // A smallint sort value surfaced as short, the same as sys_organinfo's.
		    get {return this.getProperty<short>("sortvalue");}
		    set {this.setProperty("sortvalue",value);}
		}	
		
		/// <summary>	
        /// 用户状态	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>status</MapingInfo>
		public short Status
		{
		    // A tinyint status read as short.
		    get {return this.getProperty<short>("status");}
		    set {this.setProperty("status",value);}
		}	
		
		/// <summary>	
        /// 直接部门	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>higherup</MapingInfo>
		public string Higherup
		{
		    get {return this.getProperty<string>("higherup");}
		    // higherup has the 36 id width, the same as sys_organinfo.id.
		    set {this.setProperty("higherup",value,36);}
		}	
		
		/// <summary>	
        /// 创建人	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>creator</MapingInfo>
		public string Creator
		{
		    get {return this.getProperty<string>("creator");}
		    // creator is 36 wide, the same as id.
		    set {this.setProperty("creator",value,36);}
		}	
		
		/// <summary>	
        /// 创建时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>createtime</MapingInfo>
		public DateTime Createtime
		{
		    get {return this.getProperty<DateTime>("createtime");}
		    set {this.setProperty("createtime",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Twenty-nine names; index k pairs with slot k in SetFieldDescriptions, e.g. index 22
            // is "userpassword".
            PropertyNames=new string[]{
                "id","usercode","district","address","cardaddress",
                "devicestring","education","email","ethnicity","jointime",
                "loginname","netunid","phone","positional","privatekey",
                "publickey","realname","qua","registtime","cardtype",
                "cardno","ukeystring","userpassword","usersex","sortvalue",
                "status","higherup","creator","createtime"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           // Twenty-nine slots, in five rows of five plus a row of four, matching the twenty-nine
           // names.
           return new string[]{"","","","","",
                "","","","","",
                "","","","","",
                "","","","","",
                "","","","","",
                "","","",""};
        }

	}
}
