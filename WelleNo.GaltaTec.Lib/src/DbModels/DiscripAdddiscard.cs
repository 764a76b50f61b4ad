/*
 * Maps rows of the Discrip_adddiscard table onto PWMIS entity objects, one row per change to a
 * sampling point. Each row holds the planned and alternative coordinates, sample number, reason,
 * change type, and cross-check and review remarks with their people. Beyond the column mapping,
 * attributes drive output. Each exported property carries ExcelDynamicHeader with
 * ExcelOutputHeaderConverter and a header key, and the two DateTime columns also carry Formatter
 * with DateTimeConverter. Id, Storage_time, storage_id and receive_status are marked Ignore and
 * carry no header. The class-level DataValidationEnabled attribute sits alongside these markers.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.Document.Attributes.Common;
using WelleNo.GaltaTec.Lib.Utility;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("变更说明表")]
    [DataValidationEnabled]
    public class DiscripAdddiscard : EntityBase
    {
        public DiscripAdddiscard()
        {
            // "ID" is the key column, and the Id property reads and writes it.
            this.TableName = "Discrip_adddiscard";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("ID");
			
        }
		protected override void SetFieldNames()
        {
            // Twenty-four columns. Each key string in the properties below must match one of these
            // entries exactly, including the upper-case "ID" and "Storage_time".
            this.PropertyNames = new string[]{"ID","workarea_name","date","quadrangle_name","quadrangle_id","longitude_planned","latitude_planned","elevation_planned","longitude_alternative","latitude_alternative","elevation_alternative","sample_id","geochemist","reason","type_of_alternative","reasonable_alternative","mutualtester_comment","mutualtester","reviewer_comment","examiner","changedate","Storage_time","storage_id","receive_status"};
        }
        protected override string[] SetFieldDescriptions()
        {
            // A list of empty description strings for the base class.
            return new string[]{"","","","","","","","","","","","","","","","","","","","","","",""};
        }
        #region 属性
		/// <summary>
		/// ID
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [IgnoreAttribute]
        public string Id
        {
            // Key column, stored with a length of 50. The Ignore attribute leaves it out of the
            // set that carries Excel headers.
            get { return this.getProperty<string>("ID"); }
            set { this.setProperty("ID", value, 50);}
        }

		/// <summary>
		/// 工作区名称
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public string Workarea_name
        {
            // The second argument of ExcelDynamicHeader is a key handed to
            // ExcelOutputHeaderConverter. Here it is "workareaname", which differs from the column
            // key "workarea_name".
            get { return this.getProperty<string>("workarea_name"); }
            set { this.setProperty("workarea_name", value, 255);}
        }

		/// <summary>
		/// 日期
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "DateString")]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime Date
        {
            // Besides its header key "DateString", this date carries Formatter with
            // DateTimeConverter, as Changedate does.
            get { return this.getProperty<DateTime>("date"); }
            set { this.setProperty("date", value);}
        }

		/// <summary>
		/// 图幅名
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public string Quadrangle_name
        {
            // The name and number of the map sheet use header keys identical to their column keys.
            get { return this.getProperty<string>("quadrangle_name"); }
            set { this.setProperty("quadrangle_name", value, 255);}
        }

		/// <summary>
		/// 图幅号
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public string Quadrangle_id
        {
            get { return this.getProperty<string>("quadrangle_id"); }
            set { this.setProperty("quadrangle_id", value, 255);}
        }

		/// <summary>
		/// 规划经度
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Longitude_planned")]
        public double Longitude_planned
        {
            // The planned longitude, latitude and elevation are doubles with no length. Their
            // header keys start with a capital letter, unlike the column keys.
            get { return this.getProperty<double>("longitude_planned"); }
            set { this.setProperty("longitude_planned", value);}
        }

		/// <summary>
		/// 规划纬度
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Latitude_planned")]
        public double Latitude_planned
        {
            get { return this.getProperty<double>("latitude_planned"); }
            set { this.setProperty("latitude_planned", value);}
        }

		/// <summary>
		/// 规划海拔
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Elevation_planned")]
        public double Elevation_planned
        {
            get { return this.getProperty<double>("elevation_planned"); }
            set { this.setProperty("elevation_planned", value);}
        }

		/// <summary>
		/// 变更经度
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Longitude_alternative")]
        public double Longitude_alternative
        {
            // The alternative coordinates mirror the planned ones column for column, so a row
            // holds both positions of the point.
            get { return this.getProperty<double>("longitude_alternative"); }
            set { this.setProperty("longitude_alternative", value);}
        }

		/// <summary>
		/// 变更纬度
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Latitude_alternative")]
        public double Latitude_alternative
        {
            get { return this.getProperty<double>("latitude_alternative"); }
            set { this.setProperty("latitude_alternative", value);}
        }

		/// <summary>
		/// 变更海拔
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Elevation_alternative")]
        public double Elevation_alternative
        {
            get { return this.getProperty<double>("elevation_alternative"); }
            set { this.setProperty("elevation_alternative", value);}
        }

		/// <summary>
		/// 样品号
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public string Sample_id
        {
            // Sample number stored with a length of 50, the same length as the sample_id column in
            // the deployment entity.
            get { return this.getProperty<string>("sample_id"); }
            set { this.setProperty("sample_id", value, 50);}
        }

		/// <summary>
		/// 地球化学调查员
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "check_samplerString")]
        public string Geochemist
        {
            // The header key here is "check_samplerString", not the column name "geochemist".
            get { return this.getProperty<string>("geochemist"); }
            set { this.setProperty("geochemist", value, 50);}
        }

		/// <summary>
		/// 变更原因
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "reason")]
        public string Reason
        {
            // Reason text is given a length of 200.
            get { return this.getProperty<string>("reason"); }
            set { this.setProperty("reason", value, 200);}
        }

		/// <summary>
		/// 变更类型
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "type_of_alternative")]
        public string Type_of_alternative
        {
            // Change type and reasonableness are both short text columns with a length of 50.
            get { return this.getProperty<string>("type_of_alternative"); }
            set { this.setProperty("type_of_alternative", value, 50);}
        }

		/// <summary>
		/// 变更合理性
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "reasonable_alternative")]
        public string Reasonable_Alternative
        {
            get { return this.getProperty<string>("reasonable_alternative"); }
            set { this.setProperty("reasonable_alternative", value, 50);}
        }

		/// <summary>
		/// 互检意见
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mutualtester_comment")]
        public string Mutualtester_Comment
        {
            // Cross-check remarks get a length of 250, while review remarks below get 50.
            get { return this.getProperty<string>("mutualtester_comment"); }
            set { this.setProperty("mutualtester_comment", value, 250);}
        }

		/// <summary>
		/// 互检人
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Mutualtester")]
        public string Mutualtester
        {
            // The header keys for the people columns, "Mutualtester" and "Examiner", start with
            // capitals.
            get { return this.getProperty<string>("mutualtester"); }
            set { this.setProperty("mutualtester", value, 50);}
        }

		/// <summary>
		/// 审核意见
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "reviewer_comment")]
        public string Reviewer_comment
        {
            // Review remarks are stored with a length of 50.
            get { return this.getProperty<string>("reviewer_comment"); }
            set { this.setProperty("reviewer_comment", value, 50);}
        }

		/// <summary>
		/// 复审人
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Examiner")]
        public string Examiner
        {
            get { return this.getProperty<string>("examiner"); }
            set { this.setProperty("examiner", value, 50);}
        }

		/// <summary>
		/// 变更时间
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "changedate")]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime Changedate
        {
            // Change time carries both a header key and the DateTimeConverter formatter.
            get { return this.getProperty<DateTime>("changedate"); }
            set { this.setProperty("changedate", value);}
        }

		/// <summary>
		/// 保存时间
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [IgnoreAttribute]
        public DateTime Storage_time
        {
            // Storage time is marked Ignore, so like Id it carries no Excel header.
            get { return this.getProperty<DateTime>("Storage_time"); }
            set { this.setProperty("Storage_time", value);}
        }

		/// <summary>
		/// 保存地址
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [IgnoreAttribute]
        [AllowEmpty]
        public string storage_id
        {
            // Carries both Ignore and AllowEmpty. It is the only property in this class marked
            // AllowEmpty.
            get { return this.getProperty<string>("storage_id"); }
            set { this.setProperty("storage_id", value, 255);}
        }

		/// <summary>
		/// 收取状态，0-未收取 1-已收取
		/// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [IgnoreAttribute]
        public int receive_status
        {
            // Integer flag. The existing comment gives 0 for not received and 1 for received, and
            // the column is marked Ignore.
            get { return this.getProperty<int>("receive_status"); }
            set { this.setProperty("receive_status", value);}
        }
    	#endregion
    
    	#region 扩展属性
		
		#endregion		
    }

}
