/*
 * Maps the rel_role_opt table, where each row links a roleid to an optid and carries a type code
 * and a systemid. The constructor binds the instance to that table with id as its only key. The
 * accessors route through the base class's store by column name, and the two array overrides list
 * five columns and five descriptions in matching order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （rel_role_opt）
	/// </summary>
	[Serializable]
	public class RelRoleOpt:PWMIS.DataMap.Entity.EntityBase
	{	
		public RelRoleOpt()
		{	    
			TableName="rel_role_opt";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// Must equal the "id" string used by the Id accessors.
			PrimaryKeys.Add("id");
			
		}
		
		/// <summary>	
        ///  关联键	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>id</MapingInfo>
		public string Id
		{
		    get {return this.getProperty<string>("id");}
		    set {this.setProperty("id",value,36);}
		}	
		
		/// <summary>	
        /// 角色标识	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>roleid</MapingInfo>
		public string Roleid
		{
		    get {return this.getProperty<string>("roleid");}
		    // roleid and optid both pass 36, the same width as the id column.
		    set {this.setProperty("roleid",value,36);}
		}	
		
		/// <summary>	
        /// 操作标识	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>optid</MapingInfo>
		public string Optid
		{
		    get {return this.getProperty<string>("optid");}
		    set {this.setProperty("optid",value,36);}
		}	
		
		/// <summary>	
        /// 类型	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>type</MapingInfo>
		public short Type
		{
		    // A tinyint column surfaced as short; the setter passes no width.
		    get {return this.getProperty<short>("type");}
		    set {this.setProperty("type",value);}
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
 		
        protected override void SetFieldNames()
        {
            // The order here pairs by index with the five slots returned below.
            PropertyNames=new string[]{
                "id","roleid","optid","type","systemid"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","",""};
        }

	}
}
