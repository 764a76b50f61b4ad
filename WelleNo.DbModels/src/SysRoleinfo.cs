/*
 * Maps sys_roleinfo, one row per role with name, code, description, type, status, creator and
 * creation time. The constructor binds the instance to that table with id as its only key.
 * Accessors route through the base class's store by column name, and SetFieldNames and
 * SetFieldDescriptions return eight entries each in matching order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_roleinfo）
	/// </summary>
	[Serializable]
	public class SysRoleinfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysRoleinfo()
		{	    
			TableName="sys_roleinfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// rel_role_opt.roleid and sys_effect_range.roleid are declared with this same 36
			// width.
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
        /// 角色名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>rolename</MapingInfo>
		public string Rolename
		{
		    get {return this.getProperty<string>("rolename");}
		    set {this.setProperty("rolename",value,64);}
		}	
		
		/// <summary>	
        /// 编号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(128)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>rolecode</MapingInfo>
		public string Rolecode
		{
		    get {return this.getProperty<string>("rolecode");}
		    // rolecode allows 128 characters, double the 64 allowed for rolename.
		    set {this.setProperty("rolecode",value,128);}
		}	
		
		/// <summary>	
        /// 备注	
		///</summary>	
		///<MapingInfo DBType="nvarchar(2000)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>roledescription</MapingInfo>
		public string Roledescription
		{
		    get {return this.getProperty<string>("roledescription");}
		    // The description allows up to 2000 characters.
		    set {this.setProperty("roledescription",value,2000);}
		}	
		
		/// <summary>	
        /// 角色类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(32)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>type</MapingInfo>
		public string Type
		{
		    get {return this.getProperty<string>("type");}
		    // type here is text of up to 32 characters, not the tinyint code used by the type
		    // columns on the relation entities.
		    set {this.setProperty("type",value,32);}
		}	
		
		/// <summary>	
        /// 用户状态	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>status</MapingInfo>
		public short Status
		{
		    get {return this.getProperty<short>("status");}
		    // A tinyint status read as short; the setter passes no width.
		    set {this.setProperty("status",value);}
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
		    // A DateTime value with no width argument.
		    set {this.setProperty("createtime",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Eight names, matched by index to the eight slots below.
            PropertyNames=new string[]{
                "id","rolename","rolecode","roledescription","type",
                "status","creator","createtime"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","","",
                "","",""};
        }

	}
}
