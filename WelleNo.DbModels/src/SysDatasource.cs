/*
 * Maps sys_datasource, where each row records connection settings for one database: type, server,
 * port, name, SID, path, user and password, plus a group id, a default flag, a registration time,
 * remarks and a sort value. The constructor binds the instance to that table with id as its only
 * key. Every accessor reads or writes the base class's store by column name. String setters pass
 * the declared nvarchar width, while the numeric and date setters pass none. SetFieldNames lists
 * fifteen columns and SetFieldDescriptions returns fifteen slots in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_datasource）
	/// </summary>
	[Serializable]
	public class SysDatasource:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysDatasource()
		{	    
			TableName="sys_datasource";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			PrimaryKeys.Add("id");
			
		}
		
		/// <summary>	
        /// ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>id</MapingInfo>
		public string Id
		{
		    get {return this.getProperty<string>("id");}
		    set {this.setProperty("id",value,36);}
		}	
		
		/// <summary>	
        /// 分组id	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>groupid</MapingInfo>
		public string Groupid
		{
		    get {return this.getProperty<string>("groupid");}
		    // groupid has the same 36 width as the id column of sys_datasourcegroup in this
		    // namespace.
		    set {this.setProperty("groupid",value,36);}
		}	
		
		/// <summary>	
        /// 数据源名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>datasourcename</MapingInfo>
		public string Datasourcename
		{
		    get {return this.getProperty<string>("datasourcename");}
		    set {this.setProperty("datasourcename",value,100);}
		}	
		
		/// <summary>	
        /// 数据库类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbtype</MapingInfo>
		public string Dbtype
		{
		    get {return this.getProperty<string>("dbtype");}
		    // The database type is kept as free text of up to 100 characters, not as a numeric
		    // code.
		    set {this.setProperty("dbtype",value,100);}
		}	
		
		/// <summary>	
        /// 数据库服务器	
		///</summary>	
		///<MapingInfo DBType="nvarchar(128)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbserver</MapingInfo>
		public string Dbserver
		{
		    get {return this.getProperty<string>("dbserver");}
		    set {this.setProperty("dbserver",value,128);}
		}	
		
		/// <summary>	
        /// 端口	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbport</MapingInfo>
		public string Dbport
		{
		    // The port is kept as text of up to 64 characters rather than as a number, so any
		    // conversion to an integer happens outside this class.
		    get {return this.getProperty<string>("dbport");}
		    set {this.setProperty("dbport",value,64);}
		}	
		
		/// <summary>	
        /// 数据库名	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbname</MapingInfo>
		public string Dbname
		{
		    get {return this.getProperty<string>("dbname");}
		    set {this.setProperty("dbname",value,100);}
		}	
		
		/// <summary>	
        /// SID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbsid</MapingInfo>
		public string Dbsid
		{
		    get {return this.getProperty<string>("dbsid");}
		    set {this.setProperty("dbsid",value,100);}
		}	
		
		/// <summary>	
        /// 数据库地址	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbpath</MapingInfo>
		public string Dbpath
		{
		    get {return this.getProperty<string>("dbpath");}
		    // dbpath allows 200 characters, wider than dbserver's 128.
		    set {this.setProperty("dbpath",value,200);}
		}	
		
		/// <summary>	
        /// 连接用户	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbuser</MapingInfo>
		public string Dbuser
		{
		    get {return this.getProperty<string>("dbuser");}
		    set {this.setProperty("dbuser",value,64);}
		}	
		
		/// <summary>	
        /// 连接密码	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>dbpwd</MapingInfo>
		public string Dbpwd
		{
		    get {return this.getProperty<string>("dbpwd");}
		    // Width 36 matches the nvarchar(36) dbpwd column; the value is stored as given, with
		    // no transformation in this class.
		    set {this.setProperty("dbpwd",value,36);}
		}	
		
		/// <summary>	
        /// 是否默认	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>isdefault</MapingInfo>
		public short Isdefault
		{
		    // A tinyint flag surfaced as short, not bool; the mapping states IsBoolean=false.
		    get {return this.getProperty<short>("isdefault");}
		    set {this.setProperty("isdefault",value);}
		}	
		
		/// <summary>	
        /// 注册登记时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>regusterationdate</MapingInfo>
		public DateTime Regusterationdate
		{
		    // The DateTime setter passes no width, and the getter asks the store for a DateTime.
		    get {return this.getProperty<DateTime>("regusterationdate");}
		    set {this.setProperty("regusterationdate",value);}
		}	
		
		/// <summary>	
        /// 备注	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>remarks</MapingInfo>
		public string Remarks
		{
		    get {return this.getProperty<string>("remarks");}
		    set {this.setProperty("remarks",value,200);}
		}	
		
		/// <summary>	
        /// 排序字段	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public long Sortvalue
		{
		    get {return this.getProperty<long>("sortvalue");}
		    // A bigint sort value surfaced as long.
		    set {this.setProperty("sortvalue",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Fifteen names in the column order used for the descriptions below;
            // "regusterationdate" must keep this exact spelling to match its accessors.
            PropertyNames=new string[]{
                "id","groupid","datasourcename","dbtype","dbserver",
                "dbport","dbname","dbsid","dbpath","dbuser",
                "dbpwd","isdefault","regusterationdate","remarks","sortvalue"};                
        }
        /// <summary>
        /// Fifteen slots, one per name above, at matching indexes.
        /// </summary>
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","","",
                "","","","","",
                "","","","",""};
        }

	}
}
