/*
 * Maps the systeminfo table, one row per system with creation time, creator, a sort value, code,
 * name, visit URL and type. Like Moduleinfo, its key column is rid rather than id. The constructor
 * binds the instance to that table, and the accessors route through the base class's store by
 * column name. SetFieldNames and SetFieldDescriptions return eight entries each in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （systeminfo）
	/// </summary>
	[Serializable]
	public class Systeminfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public Systeminfo()
		{	    
			TableName="systeminfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// rid's 36 width matches the systemid columns on moduleinfo, rel_role_opt and
			// sys_effect_range.
			PrimaryKeys.Add("rid");
			
		}
		
		/// <summary>	
        /// 系统ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>rid</MapingInfo>
		public string Rid
		{
		    get {return this.getProperty<string>("rid");}
		    set {this.setProperty("rid",value,36);}
		}	
		
		/// <summary>	
        /// 创建时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>createtime</MapingInfo>
		public DateTime Createtime
		{
		    get {return this.getProperty<DateTime>("createtime");}
		    // The DateTime setter passes no width.
		    set {this.setProperty("createtime",value);}
		}	
		
		/// <summary>	
        /// 创建人	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>creator</MapingInfo>
		public string Creator
		{
		    get {return this.getProperty<string>("creator");}
		    set {this.setProperty("creator",value,36);}
		}	
		
		/// <summary>	
        /// 排序字段	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>srotvalue</MapingInfo>
		public long Srotvalue
		{
		    // This column is srotvalue, so a lookup by the name "sortvalue" used on the other
		    // entities does not match it here.
		    get {return this.getProperty<long>("srotvalue");}
		    set {this.setProperty("srotvalue",value);}
		}	
		
		/// <summary>	
        /// 系统编号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(50)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>syscode</MapingInfo>
		public string Syscode
		{
		    get {return this.getProperty<string>("syscode");}
		    // syscode allows 50 characters and sysname allows 100.
		    set {this.setProperty("syscode",value,50);}
		}	
		
		/// <summary>	
        /// 系统名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sysname</MapingInfo>
		public string Sysname
		{
		    get {return this.getProperty<string>("sysname");}
		    set {this.setProperty("sysname",value,100);}
		}	
		
		/// <summary>	
        /// 系统访问的URL	
		///</summary>	
		///<MapingInfo DBType="nvarchar(500)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>visiturl</MapingInfo>
		public string Visiturl
		{
		    get {return this.getProperty<string>("visiturl");}
		    // visiturl allows 500 characters, the same as moduleinfo's pageurl.
		    set {this.setProperty("visiturl",value,500);}
		}	
		
		/// <summary>	
        /// 系统类型S\P	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>systype</MapingInfo>
		public short Systype
		{
		    // systype reads a tinyint as short, with no width passed.
		    get {return this.getProperty<short>("systype");}
		    set {this.setProperty("systype",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Eight names, in an order that pairs index by index with the slots below.
            PropertyNames=new string[]{
                "rid","createtime","creator","srotvalue","syscode",
                "sysname","visiturl","systype"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           // Eight slots, one per name above.
           return new string[]{"","","","","",
                "","",""};
        }

	}
}
