/*
 * Maps the sys_authorizeinfo table, whose primary key has two columns, id and authcode. Values go
 * through the base class's store by column name. Every string column on it is declared
 * nvarchar(36), so each setter passes 36. SetFieldNames and SetFieldDescriptions each return five
 * entries in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_authorizeinfo）
	/// </summary>
	[Serializable]
	public class SysAuthorizeinfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysAuthorizeinfo()
		{	    
			TableName="sys_authorizeinfo";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// Both keys are added, in this order, so a row is identified by id and authcode
			// together rather than by id alone.
			PrimaryKeys.Add("id");
			// Authcode's mapping also marks it IsPrimaryKey=true, matching this second entry.
			PrimaryKeys.Add("authcode");
			
		}
		
		/// <summary>	
        /// 主键	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>id</MapingInfo>
		public string Id
		{
		    get {return this.getProperty<string>("id");}
		    set {this.setProperty("id",value,36);}
		}	
		
		/// <summary>	
        /// 授权号	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>authcode</MapingInfo>
		public string Authcode
		{
		    get {return this.getProperty<string>("authcode");}
		    set {this.setProperty("authcode",value,36);}
		}	
		
		/// <summary>	
        /// 授权名称_系统名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>authname</MapingInfo>
		public string Authname
		{
		    get {return this.getProperty<string>("authname");}
		    set {this.setProperty("authname",value,36);}
		}	
		
		/// <summary>	
        /// 授权号_关联到数据库id	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>authrelid</MapingInfo>
		public string Authrelid
		{
		    get {return this.getProperty<string>("authrelid");}
		    set {this.setProperty("authrelid",value,36);}
		}	
		
		/// <summary>	
        /// 授权类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>authtype</MapingInfo>
		public string Authtype
		{
		    get {return this.getProperty<string>("authtype");}
		    set {this.setProperty("authtype",value,36);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Five names; the two key columns come first, and each name pairs by index with a slot
            // below.
            PropertyNames=new string[]{
                "id","authcode","authname","authrelid","authtype"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","",""};
        }

	}
}
