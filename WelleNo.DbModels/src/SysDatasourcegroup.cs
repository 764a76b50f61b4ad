/*
 * Maps the sys_datasourcegroup table, whose rows hold a group name, a pid and a sort value, with
 * id as the only key. Values go through the base class's store by column name. SetFieldNames and
 * SetFieldDescriptions return four entries each in the same order.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_datasourcegroup）
	/// </summary>
	[Serializable]
	public class SysDatasourcegroup:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysDatasourcegroup()
		{	    
			TableName="sys_datasourcegroup";
			Schema="";
			EntityMap=PWMIS.Common.EntityMapType.Table;
			// The key name matches the "id" used by the Id accessors.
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
        /// 分组名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>groupname</MapingInfo>
		public string Groupname
		{
		    get {return this.getProperty<string>("groupname");}
		    set {this.setProperty("groupname",value,100);}
		}	
		
		/// <summary>	
        /// 父节点ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>pid</MapingInfo>
		public string Pid
		{
		    get {return this.getProperty<string>("pid");}
		    // pid uses the same 36 width as id.
		    set {this.setProperty("pid",value,36);}
		}	
		
		/// <summary>	
        /// 排序	
		///</summary>	
		///<MapingInfo DBType="bigint",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public long Sortvalue
		{
		    get {return this.getProperty<long>("sortvalue");}
		    // sortvalue is bigint, surfaced as long, and its setter passes no width.
		    set {this.setProperty("sortvalue",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Four names, paired by index with the four slots below.
            PropertyNames=new string[]{
                "id","groupname","pid","sortvalue"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           return new string[]{"","","",""};
        }

	}
}
