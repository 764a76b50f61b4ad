/*
 * Maps rows of the DataDictionary_Other table onto entity objects built on the PWMIS EntityBase.
 * The constructor sets the table name, an empty schema, row mapping and the key column.
 * SetFieldNames lists the column names, and each property reads or writes one of those columns
 * through getProperty and setProperty using the same name string. So the key strings in the
 * property bodies and the entries in PropertyNames must stay spelt alike. The SystemLogInfo
 * attribute attaches the table's Chinese caption to the class.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("数据字典分类表")]
    public class DataDictionaryOther : EntityBase
    {
        /// <summary>
        /// Runs before any property access and fixes the table, schema, mapping mode and key that
        /// the base class uses for this entity.
        /// </summary>
        public DataDictionaryOther()
        {
            this.TableName = "DataDictionary_Other";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("Oid");
			
        }
		protected override void SetFieldNames()
        {
            // Eight column names. Each string passed to getProperty or setProperty below appears
            // here with the same case: "oid" is lower-case, while "SortValue" and "DDTableName_EN"
            // are mixed case.
            this.PropertyNames = new string[]{"oid","ddtablename","field","en_field","explain","en_explain","SortValue","DDTableName_EN"};
        }
        protected override string[] SetFieldDescriptions()
        {
            return new string[]{"","","",""};
        }
        #region 属性
        /// <summary>
        /// Integer sort key. Like every non-string column here, it is set without a length
        /// argument.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int SortValue
        {
            get { return this.getProperty<int>("SortValue"); }
            set { this.setProperty("SortValue", value); }
        }
		/// <summary>
		/// Row identifier. Every string setter in this class passes 32 to setProperty as the column
		/// length.
		/// </summary>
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
        /// <summary>
        /// English form of the table name, kept in its own column next to DDTableName.
        /// </summary>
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
        /// <summary>
        /// Explain and EN_Explain hold the description text in two languages and are paired the
        /// same way as Field and EN_Field.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Explain
        {
            get { return this.getProperty<string>("explain"); }
            set { this.setProperty("explain", value, 32);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string EN_Explain
        {
            get { return this.getProperty<string>("en_explain"); }
            set { this.setProperty("en_explain", value, 32);}
        }
    	#endregion
    
    	#region 扩展属性
		
		#endregion		
    }

}
