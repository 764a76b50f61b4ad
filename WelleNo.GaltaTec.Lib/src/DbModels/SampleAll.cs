/*
 * Maps rows of the Total_sample table onto PWMIS entity objects. Each row holds an integer id, a
 * sample number, a DateTime column, and three text columns for processing. Properties read and
 * write their columns through key strings that must match the PropertyNames list.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("样品库总表")]
    public class SampleAll : EntityBase
    {
        public SampleAll()
        {
            // The entity name and the table name differ: SampleAll maps to "Total_sample".
            this.TableName = "Total_sample";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            // Here the key "id" is an integer, unlike the string keys of most other entities in
            // this folder.
            PrimaryKeys.Add("id");
        }
		protected override void SetFieldNames()
        {
            // The entry "ynprocess" matches the name the property uses.
            this.PropertyNames = new string[]{"id","sample_id","samdete","ynprocess","Process_status","Process_place"};
        }
        protected override string[] SetFieldDescriptions()
        {
            // Six empty descriptions, one per column.
            return new string[]{"","","","","",""};
        }
        #region 属性
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int id
        {
            get { return this.getProperty<int>("id"); }
            // The integer key is set without a length argument.
            set { this.setProperty("id", value); }
        }
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string sample_id
        {
            get { return this.getProperty<string>("sample_id"); }
            // Sample number stored with a length of 50.
            set { this.setProperty("sample_id", value, 50);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.DateTime samdete
        {
            // DateTime column "samdete", set without a length.
            get { return this.getProperty<System.DateTime>("samdete"); }
            set { this.setProperty("samdete", value);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string ynprocess 
        {
            get { return this.getProperty<string>("ynprocess"); }
            // Stored with a length of 50.
            set { this.setProperty("ynprocess", value, 50);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Process_status
        {
            get { return this.getProperty<string>("Process_status"); }
            // Processing status is stored with a length of 50 and processing place with 150. Both
            // keys are capitalised.
            set { this.setProperty("Process_status", value, 50);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Process_place
        {
            get { return this.getProperty<string>("Process_place"); }
            set { this.setProperty("Process_place", value, 150);}
        }

    	#endregion
    
    	#region 扩展属性
		
		#endregion		
    }

}
