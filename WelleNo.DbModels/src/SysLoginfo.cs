/*
 * Maps sys_loginfo, where each row records one user operation: username, userid and ip, the time,
 * the operation type, details, the system name and a sort value. The constructor binds the
 * instance to that table with id as its only key, and the accessors go through the base class's
 * store by column name. SetFieldDescriptions returns a readable label for each of the nine names,
 * in the same order as SetFieldNames.
 */
namespace WelleNo.DbModels
{
	using System;

	/// <summary>
	/// （sys_loginfo）
	/// </summary>
	[Serializable]
	public class SysLoginfo:PWMIS.DataMap.Entity.EntityBase
	{	
		public SysLoginfo()
		{	    
			TableName="sys_loginfo";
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
        /// 用户名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>username</MapingInfo>
		public string Username
		{
		    get {return this.getProperty<string>("username");}
		    set {this.setProperty("username",value,64);}
		}	
		
		/// <summary>	
        /// 用户ID	
		///</summary>	
		///<MapingInfo DBType="nvarchar(36)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>userid</MapingInfo>
		public string Userid
		{
		    get {return this.getProperty<string>("userid");}
		    set {this.setProperty("userid",value,36);}
		}	
		
		/// <summary>	
        /// 用户IP	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>ip</MapingInfo>
		public string Ip
		{
		    // The IP column allows 64 characters.
		    get {return this.getProperty<string>("ip");}
		    set {this.setProperty("ip",value,64);}
		}	
		
		/// <summary>	
        /// 操作时间	
		///</summary>	
		///<MapingInfo DBType="nvarchar(max)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>operationdate</MapingInfo>
		public string Operationdate
		{
		    // The operation time is a string on an nvarchar(max) column, so the setter passes no
		    // width and no date parsing happens here.
		    get {return this.getProperty<string>("operationdate");}
		    set {this.setProperty("operationdate",value);}
		}	
		
		/// <summary>	
        /// 操作类型	
		///</summary>	
		///<MapingInfo DBType="nvarchar(64)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>operationtype</MapingInfo>
		public string Operationtype
		{
		    get {return this.getProperty<string>("operationtype");}
		    set {this.setProperty("operationtype",value,64);}
		}	
		
		/// <summary>	
        /// 详细信息	
		///</summary>	
		///<MapingInfo DBType="nvarchar(2000)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>operationinfo</MapingInfo>
		public string Operationinfo
		{
		    get {return this.getProperty<string>("operationinfo");}
		    // Details allow up to 2000 characters, the widest capped column on this entity.
		    set {this.setProperty("operationinfo",value,2000);}
		}	
		
		/// <summary>	
        /// 系统名称	
		///</summary>	
		///<MapingInfo DBType="nvarchar(100)",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>systemname</MapingInfo>
		public string Systemname
		{
		    get {return this.getProperty<string>("systemname");}
		    set {this.setProperty("systemname",value,100);}
		}	
		
		/// <summary>	
        /// 排序字段,数字越大排在右	
		///</summary>	
		///<MapingInfo DBType="int",IsPrimaryKey=false,IsIdentity=false, IsBoolean=false>sortvalue</MapingInfo>
		public int Sortvalue
		{
		    // This sort column is int and surfaces as int, where the sort columns on several other
		    // entities here are bigint and long.
		    get {return this.getProperty<int>("sortvalue");}
		    set {this.setProperty("sortvalue",value);}
		}	
 		
        protected override void SetFieldNames()
        {
            // Index k here pairs with description k below; for example, index 4, "operationdate",
            // pairs with "操作时间".
            PropertyNames=new string[]{
                "id","username","userid","ip","operationdate",
                "operationtype","operationinfo","systemname","sortvalue"};                
        }
        protected override string[] SetFieldDescriptions()
        {
           // A column moved in SetFieldNames must move here too, or the labels shift onto the
           // wrong columns.
           return new string[]{"ID","用户名称","用户ID","用户IP","操作时间",
                "操作类型","详细信息","系统名称","排序字段"};
        }

	}
}
