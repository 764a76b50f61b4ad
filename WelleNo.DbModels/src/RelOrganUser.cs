/*
 * Maps the rel_organ_user table, whose rows tie an organid to a userid along with a type code,
 * with id as the only primary key. Each property stores its value in the base class under its
 * column name, and SetFieldNames and SetFieldDescriptions return four entries each in the same
 * order, so they pair by index.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （rel_organ_user）
	/// </summary>
	[Serializable]
	public class RelOrganUser:PWMIS.DataMap.Entity.EntityBase
	{	
		public RelOrganUser()
		{	    
			TableName="rel_organ_user";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			PrimaryKeys.Add("id");
			
		}
		
		/// <summary>	
        ///  关联键	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=true,IsIdentity=false, IsBoolean=false>id</MapingInfo>
		public string Id
		{
		    get {return this.getProperty<string>("id");}
		    // Width 36 mirrors nvarchar(36); organid and userid below use the same width.
		    set {this.setProperty("id",value,36);}
		}	
		
		/// <summary>	
        /// 部门标识	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>organid</MapingInfo>
		public string Organid
		{
		    get {return this.getProperty<string>("organid");}
		    set {this.setProperty("organid",value,36);}
		}	
		
		/// <summary>	
        /// 用户标识	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>userid</MapingInfo>
		public string Userid
		{
		    get {return this.getProperty<string>("userid");}
		    set {this.setProperty("userid",value,36);}
		}	
		
		/// <summary>	
        /// 当前工作部门标识 1当前工作部门2兼职3临时兼职4不当前使用	
		///</summary>	
		///<MapingInfo DBType="tinyint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>type</MapingInfo>
		public short Type
		{
		    // Read as short from a tinyint column; the setter accepts any short, so the codes
		    // listed in the summary are not checked in this class.
		    get {return this.getProperty<short>("type");}
		    set {this.setProperty("type",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Four names, matched by index to the four slots returned below.
            PropertyNames=new string[]{
                "id","organid","userid","type"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","",""};
        }

	}
}
