/*
 * Maps sys_effect_range, whose rows attach a type, two level values, a child-inclusion value and a
 * systemid to a roleid. The constructor binds the instance to that table with id as its only key.
 * Every accessor reads or writes the base class's store by column name. SetFieldNames and
 * SetFieldDescriptions return seven entries each in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_effect_range）
	/// </summary>
	[Serializable]
	public class SysEffectRange:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysEffectRange()
		{	    
			TableName="sys_effect_range";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			PrimaryKeys.Add("id");
			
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
        /// 角色id	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>roleid</MapingInfo>
		public string Roleid
		{
		    get {return this.getProperty<string>("roleid");}
		    // roleid has the same 36 width as the id column of sys_roleinfo.
		    set {this.setProperty("roleid",value,36);}
		}	
		
		/// <summary>	
        /// 类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(4)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>type</MapingInfo>
		public string Type
		{
		    get {return this.getProperty<string>("type");}
		    // type is a string capped at 4 characters, unlike the tinyint type columns on the
		    // relation entities.
		    set {this.setProperty("type",value,4);}
		}	
		
		/// <summary>	
        /// 一级	
		///</summary>	
		///<MapingInfo DBType="nvarchar(255)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>onelevel</MapingInfo>
		public string Onelevel
		{
		    get {return this.getProperty<string>("onelevel");}
		    // Both level columns are nvarchar(255) and pass 255.
		    set {this.setProperty("onelevel",value,255);}
		}	
		
		/// <summary>	
        /// 二级	
		///</summary>	
		///<MapingInfo DBType="nvarchar(255)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>twolevel</MapingInfo>
		public string Twolevel
		{
		    get {return this.getProperty<string>("twolevel");}
		    set {this.setProperty("twolevel",value,255);}
		}	
		
		/// <summary>	
        /// 是否包含子部门	
		///</summary>	
		///<MapingInfo DBType="numeric",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>haschildren</MapingInfo>
		public decimal Haschildren
		{
		    // The numeric column surfaces as decimal, and the mapping states IsBoolean=false, so
		    // the property is a decimal rather than a bool.
		    get {return this.getProperty<decimal>("haschildren");}
		    set {this.setProperty("haschildren",value);}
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
            // The order pairs by index with the seven slots returned below, e.g. index 5 is
            // "haschildren".
            PropertyNames=new string[]{
                "id","roleid","type","onelevel","twolevel",
                "haschildren","systemid"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","","","",
                "",""};
        }

	}
}
