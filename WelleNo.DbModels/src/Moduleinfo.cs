/*
 * Maps one row of the moduleinfo table onto an entity object that keeps its values in the base
 * class's property store rather than in fields of its own. The constructor names the table, sets
 * the mapping kind and registers rid as the only primary key. Each property then reads and writes
 * that store through getProperty and setProperty, keyed by the lower-case column name.
 * SetFieldNames lists the same thirteen column names, and SetFieldDescriptions returns thirteen
 * matching slots, so the two arrays line up by index. Adding a column means changing a property,
 * both arrays and their shared order together.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （moduleinfo）
	/// </summary>
	[Serializable]
	public class Moduleinfo:PWMIS.DataMap.Entity.EntityBase
	{	
		/// <summary>
		/// Runs on every construction, so each instance is bound to moduleinfo, with rid as its
		/// key, before any property is set.
		/// </summary>
		public Moduleinfo()
		{	    
			TableName="moduleinfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// This string must match the "rid" used by the Rid accessors; any other spelling would
			// register a key that no property writes.
			PrimaryKeys.Add("rid");
			
		}
		
		/// <summary>	
        /// 主键标识，用于不同组件之间的连接关系	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>rid</MapingInfo>
		public string Rid
		{
		    get {return this.getProperty<string>("rid");}
		    // The 36 passed here is the width of the nvarchar(36) rid column; every other string
		    // setter here passes its own column's width in the same way.
		    set {this.setProperty("rid",value,36);}
		}	
		
		/// <summary>	
        /// 配置组名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(2000)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>cfgkey</MapingInfo>
		public string Cfgkey
		{
		    get {return this.getProperty<string>("cfgkey");}
		    // 2000 matches the nvarchar(2000) cfgkey column, the widest string on this entity.
		    set {this.setProperty("cfgkey",value,2000);}
		}	
		
		/// <summary>	
        /// 模块描述	
		///</summary>	
		///<MapingInfo DBType="nvarchar(500)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>moduledesc</MapingInfo>
		public string Moduledesc
		{
		    get {return this.getProperty<string>("moduledesc");}
		    set {this.setProperty("moduledesc",value,500);}
		}	
		
		/// <summary>	
        /// 模块图片	
		///</summary>	
		///<MapingInfo DBType="nvarchar(300)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>imageurl</MapingInfo>
		public string Imageurl
		{
		    get {return this.getProperty<string>("imageurl");}
		    set {this.setProperty("imageurl",value,300);}
		}	
		
		/// <summary>	
        /// 模块名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>mname</MapingInfo>
		public string Mname
		{
		    get {return this.getProperty<string>("mname");}
		    set {this.setProperty("mname",value,100);}
		}	
		
		/// <summary>	
        /// 访问的URL地址	
		///</summary>	
		///<MapingInfo DBType="nvarchar(500)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>pageurl</MapingInfo>
		public string Pageurl
		{
		    get {return this.getProperty<string>("pageurl");}
		    set {this.setProperty("pageurl",value,500);}
		}	
		
		/// <summary>	
        /// 父节点ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>parentid</MapingInfo>
		public string Parentid
		{
		    get {return this.getProperty<string>("parentid");}
		    // parentid has the same 36 width as rid.
		    set {this.setProperty("parentid",value,36);}
		}	
		
		/// <summary>	
        /// 左值	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>mposition</MapingInfo>
		public long Mposition
		{
		    get {return this.getProperty<long>("mposition");}
		    // Numeric columns call setProperty with no length argument; only string setters pass a
		    // width.
		    set {this.setProperty("mposition",value);}
		}	
		
		/// <summary>	
        /// 右值	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>mright</MapingInfo>
		public long Mright
		{
		    get {return this.getProperty<long>("mright");}
		    // mright is a bigint column surfaced as long, like mposition above.
		    set {this.setProperty("mright",value);}
		}	
		
		/// <summary>	
        /// 排序字段,数字越大排在右	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public long Sortvalue
		{
		    get {return this.getProperty<long>("sortvalue");}
		    set {this.setProperty("sortvalue",value);}
		}	
		
		/// <summary>	
        /// 系统ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>systemid</MapingInfo>
		public string Systemid
		{
		    get {return this.getProperty<string>("systemid");}
		    set {this.setProperty("systemid",value,36);}
		}	
		
		/// <summary>	
        /// 模块类型	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>moduletype</MapingInfo>
		public short Moduletype
		{
		    // The tinyint column is read as short, so the generic argument fixes the CLR type
		    // handed back; changing it without changing the property type would not compile.
		    get {return this.getProperty<short>("moduletype");}
		    set {this.setProperty("moduletype",value);}
		}	
		
		/// <summary>	
        /// 所属业务模块	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>pageid</MapingInfo>
		public string Pageid
		{
		    get {return this.getProperty<string>("pageid");}
		    // pageid allows 64 characters, unlike the 36 used by the other id-style columns here.
		    set {this.setProperty("pageid",value,64);}
		}	
 		
        /// <summary>
        /// The order here is the column order the base class sees; position k pairs with position k
        /// of SetFieldDescriptions, e.g. index 7 is "mposition".
        /// </summary>
        protected override void SetFieldNames()
        {
            PropertyNames=new string[]{
                "rid","cfgkey","moduledesc","imageurl","mname",
                "pageurl","parentid","mposition","mright","sortvalue",
                "systemid","moduletype","pageid"};                
        }
        /// <summary>
        /// Returns thirteen entries, one per name in SetFieldNames; a new column needs an entry in
        /// both arrays at the same index.
        /// </summary>
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","","",
                "","","","","",
                "","",""};
        }

	}
}
