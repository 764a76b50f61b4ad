/*
 * Maps rows of the DataDictionary_SurveyMethods table onto PWMIS entity objects, in the same
 * layout as the dictionary classification entity. Each property stores and fetches its column by a
 * name string that must appear in PropertyNames. IsMain is a bool on the C# side but is kept in
 * the row as text, and the getter and setter convert between the two.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("数据字典调查方法表")]
    public class DataDictionarySurveyMethods : EntityBase
    {
        public DataDictionarySurveyMethods()
        {
            // Empty schema and row mapping. "Oid" is registered as the key column.
            this.TableName = "DataDictionary_SurveyMethods";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("Oid");
			
        }
		protected override void SetFieldNames()
        {
            // Seven columns. "ismain" sits where the other dictionary entity has its explain
            // columns.
            this.PropertyNames = new string[]{"oid","ddtablename","field","en_field","ismain","SortValue","DDTableName_EN"};
        }
        protected override string[] SetFieldDescriptions()
        {
            return new string[]{"","","",""};
        }
        #region 属性
        /// <summary>
        /// Integer ordering value, set without a length.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int SortValue
        {
            get { return this.getProperty<int>("SortValue"); }
            set { this.setProperty("SortValue", value); }
        }
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Oid
        {
            get { return this.getProperty<string>("oid"); }
            set { this.setProperty("oid", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string DDTableName
        {
            get { return this.getProperty<string>("ddtablename"); }
            set { this.setProperty("ddtablename", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string DDTableName_EN
        {
            get { return this.getProperty<string>("DDTableName_EN"); }
            set { this.setProperty("DDTableName_EN", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Field
        {
            get { return this.getProperty<string>("field"); }
            set { this.setProperty("field", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string EN_Field
        {
            get { return this.getProperty<string>("en_field"); }
            set { this.setProperty("en_field", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsMain
        {
            // Returns true only when the stored text is exactly "True". Null, "true", "1" or any
            // other value reads as false. For example, after IsMain = true the column holds
            // "True", and this getter gives true.
            get { return this.getProperty<string>("ismain") == "True" ? true:false; }
            // Writes bool.ToString(), which is "True" or "False", so a value written here reads
            // back unchanged through the getter.
            set { this.setProperty("ismain", value.ToString()); }
        }
    	#endregion
    
    	#region 扩展属性
		
		#endregion		
    }

}
