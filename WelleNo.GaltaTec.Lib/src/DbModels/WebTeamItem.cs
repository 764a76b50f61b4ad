/*
 * Maps rows of the team_item table in the "dbo" schema onto PWMIS entity objects, one row per
 * processing team. This is the only entity here that sets a schema and supplies real column
 * descriptions. The descriptions list follows the same order as PropertyNames. Properties read and
 * write their columns through matching key strings, with strings at a length of 255 and numbers
 * and dates without one.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("Web端加工小组表")]
    public class WebTeamItem : EntityBase
    {
        public WebTeamItem()
        {
            this.TableName = "team_item";
			// Set to "dbo", while the other entities leave the schema empty.
			this.Schema = "dbo";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            // The string column "id" is the key.
            PrimaryKeys.Add("id");
			
        }
		protected override void SetFieldNames()
        {
            // Seven columns. Their order must stay aligned with the descriptions returned below.
            this.PropertyNames = new string[]{"id","name","catalog_id","create_time","english_name","display_order","team_code"};
        }
        protected override string[] SetFieldDescriptions()
        {
            // One description per column, in PropertyNames order. The last one gives team_code's
            // values: 1 for a sampling team and 2 for a quality-check team.
            return new string[]{"主键","小组名称","父级id","创建时间","英文名称","排序","小组代码 1-采样小组 2-质检小组" };
        }
        #region 属性
		/// <summary>
        /// ID
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string id
        {
            get { return this.getProperty<string>("id"); }
            // Every string column here passes 255 as its length.
            set { this.setProperty("id", value, 255);}
        }
		/// <summary>
        /// 小组名称
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string name
        {
            get { return this.getProperty<string>("name"); }
            set { this.setProperty("name", value, 255);}
        }
		/// <summary>
        /// 父级id
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string catalog_id
        {
            get { return this.getProperty<string>("catalog_id"); }
            // Holds the parent id as a string of length 255.
            set { this.setProperty("catalog_id", value, 255);}
        }
		/// <summary>
        /// 创建时间
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DateTime create_time
        {
            get { return this.getProperty<DateTime>("create_time"); }
            // Creation time is a DateTime with no length.
            set { this.setProperty("create_time", value);}
        }
		/// <summary>
        /// 英文名称
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string english_name
        {
            get { return this.getProperty<string>("english_name"); }
            set { this.setProperty("english_name", value, 255);}
        }
		/// <summary>
        /// 排序
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int display_order
        {
            get { return this.getProperty<int>("display_order"); }
            // Display order is an integer sort value.
            set { this.setProperty("display_order", value);}
        }
		/// <summary>
        /// team_code
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int team_code
        {
            get { return this.getProperty<int>("team_code"); }
            // An integer code whose allowed values are given in the descriptions list, 1 or 2.
            set { this.setProperty("team_code", value);}
        }
        #endregion
    
        #region 扩展属性
		
		#endregion		
    }

}
