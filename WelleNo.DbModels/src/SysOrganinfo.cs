/*
 * Maps sys_organinfo, one row per department with name, code, district, description, type, parent
 * id, sort order, status, contact, address, manager, creator and creation time. The constructor
 * binds the instance to that table with id as its only key. Accessors read and write the base
 * class's store by column name. String setters pass their nvarchar width, while the int, smallint,
 * tinyint and datetime setters pass none. SetFieldNames lists fourteen columns and
 * SetFieldDescriptions returns fourteen slots in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_organinfo）
	/// </summary>
	[Serializable]
	public class SysOrganinfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysOrganinfo()
		{	    
			TableName="sys_organinfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// The key name matches the "id" used by the Id accessors; rel_organ_user's organid has
			// the same 36 width.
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
        /// 部门名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(200)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>organname</MapingInfo>
		public string Organname
		{
		    get {return this.getProperty<string>("organname");}
		    set {this.setProperty("organname",value,200);}
		}	
		
		/// <summary>	
        /// 部门编号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>organcode</MapingInfo>
		public string Organcode
		{
		    get {return this.getProperty<string>("organcode");}
		    // organcode allows 100 characters, half the 200 allowed for organname.
		    set {this.setProperty("organcode",value,100);}
		}	
		
		/// <summary>	
        /// 所属区域	
		///</summary>	
		///<MapingInfo DBType="nvarchar(50)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>district</MapingInfo>
		public string District
		{
		    get {return this.getProperty<string>("district");}
		    set {this.setProperty("district",value,50);}
		}	
		
		/// <summary>	
        /// 备注	
		///</summary>	
		///<MapingInfo DBType="nvarchar(2000)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>organdescription</MapingInfo>
		public string Organdescription
		{
		    get {return this.getProperty<string>("organdescription");}
		    set {this.setProperty("organdescription",value,2000);}
		}	
		
		/// <summary>	
        /// 部门类型	
		///</summary>	
		///<MapingInfo DBType="int",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>organtype</MapingInfo>
		public int Organtype
		{
		    // An int column surfaced as int, with no width passed.
		    get {return this.getProperty<int>("organtype");}
		    set {this.setProperty("organtype",value);}
		}	
		
		/// <summary>	
        /// 父ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>parentid</MapingInfo>
		public string Parentid
		{
		    get {return this.getProperty<string>("parentid");}
		    // parentid has the same 36 width as id.
		    set {this.setProperty("parentid",value,36);}
		}	
		
		/// <summary>	
        /// 排序	
		///</summary>	
		///<MapingInfo DBType="smallint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public short Sortvalue
		{
		    // smallint maps to short here, while the sort values on Moduleinfo and SysDatasource
		    // are bigint and surface as long, so copying one into this property needs an explicit
		    // narrowing cast.
		    get {return this.getProperty<short>("sortvalue");}
		    set {this.setProperty("sortvalue",value);}
		}	
		
		/// <summary>	
        /// 用户状态	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>status</MapingInfo>
		public short Status
		{
		    // A tinyint column read as short; a short can hold values outside tinyint's 0 to 255
		    // range, and nothing in this class narrows them.
		    get {return this.getProperty<short>("status");}
		    set {this.setProperty("status",value);}
		}	
		
		/// <summary>	
        /// 联系方式	
		///</summary>	
		///<MapingInfo DBType="nvarchar(50)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>contact</MapingInfo>
		public string Contact
		{
		    get {return this.getProperty<string>("contact");}
		    set {this.setProperty("contact",value,50);}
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
        /// 主管ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>manager</MapingInfo>
		public string Manager
		{
		    get {return this.getProperty<string>("manager");}
		    // manager holds a 36-character value, the same width as sys_userinfo's id.
		    set {this.setProperty("manager",value,36);}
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
        /// 创建时间	
		///</summary>	
		///<MapingInfo DBType="datetime",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>createtime</MapingInfo>
		public DateTime Createtime
		{
		    get {return this.getProperty<DateTime>("createtime");}
		    // The DateTime setter passes no width.
		    set {this.setProperty("createtime",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Fourteen names; the order pairs by index with the slots below.
            PropertyNames=new string[]{
                "id","organname","organcode","district","organdescription",
                "organtype","parentid","sortvalue","status","contact",
                "address","manager","creator","createtime"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","","",
                "","","","","",
                "","","",""};
        }

	}
}
