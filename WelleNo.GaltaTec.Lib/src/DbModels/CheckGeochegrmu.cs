/*
 * PWMIS entity for rows of the Check_Geochegrmu table, keyed by ID. Each mapped property reads and
 * writes its value through getProperty and setProperty under a field name that also appears in
 * SetFieldNames, so the strings in the accessors and in that array must stay in step. The class
 * attributes give the entity the name used by SystemLogAttribute and opt it into checks by
 * DataValidationAttribute. The property attributes steer Excel output: headers come from
 * ExcelOutputHeaderConverter with the field name as key, and the check date column names
 * DateTimeConverter as its formatter.
 */
using Newtonsoft.Json;
using PWMIS.DataMap.Entity;
using WelleNo.Document;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using System;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// SystemLogInfo supplies the text that names log entries and prefixes validation errors.
    /// DataValidationEnabled makes the validation interceptor check instances passed alone or
    /// inside a collection.
    /// </summary>
    [JsonObject]
    [SystemLogInfo("互检表")]
    [DataValidationEnabled]//数据验证
    public class CheckGeochegrmu : EntityBase
    {
        /// <summary>
        /// 初始化 <see cref="CheckGeochegrmu" /> 类的新实例。
        /// </summary>
        public CheckGeochegrmu()
        {
            // This table name is what the mapping uses; it differs from the class name by its
            // underscore.
            this.TableName = "Check_Geochegrmu";
            this.Schema = "";
            // Maps the entity directly to a table.
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            // ID is the primary key; it is the first entry of PropertyNames and is exposed through
            // the Id property.
            this.PrimaryKeys.Add("ID");
        }

        protected override void SetFieldNames()
        {
            // Lists 22 field names in column order. These strings are the keys every accessor
            // below uses, e.g. "Synchange_sampoint" for property Synchange_Sampoint and
            // "Storage_time" for Storage_Time.
            this.PropertyNames = new string[] {
                "ID",
                "workareaname","checkdate","quadrangle_name","quadrangle_id","sample_id",
                "track","photos","rationality_sampoint","Synchange_sampoint","bedrock",
                "mineralization","sample_medium","Sample_composition","Sample_weight",
                "evaluation","correction","selftester","mutualtester","Storage_time",
                "storage_id","receive_status"
            };
        }

        protected override string[] SetFieldDescriptions()
        {
            // Holds one empty description per field: 22 entries, in the same order as
            // PropertyNames.
            return new string[] {
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
            };
        }

        /// <summary>
        /// Num is a plain auto-property, not listed in PropertyNames, so its value lives in the
        /// object rather than in the entity's field data.
        /// </summary>
        [Ignore]
        [CellMerge]
        public int Num
        {
            get;
            set;
        }

        [Ignore]
        public string Id
        {
            // Reads the primary-key field "ID"; the property name differs from it only in case.
            get { return this.getProperty<String>("ID"); }
            // The third setProperty argument, here and below, is a per-field length; ID uses 50.
            set { this.setProperty("ID", value,50); }
        }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public String Workareaname { get { return this.getProperty<String>("workareaname"); } set { this.setProperty("workareaname", value, 255); } }

        /// <summary>
        /// DateTimeConverter is named as the formatter for this column, so its text and date
        /// conversions apply to the check date.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "checkdate")]
        [Formatter(typeof(DateTimeConverter))]
        [CellMerge]
        public DateTime Checkdate { get { return this.getProperty<DateTime>("checkdate"); } set { this.setProperty("checkdate", value); } }

        /// <summary>
        /// Unlike the other string fields, this one is set without a length argument.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public String Quadrangle_name { get { return this.getProperty<String>("quadrangle_name"); } set { this.setProperty("quadrangle_name", value); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public String Quadrangle_id { get { return this.getProperty<String>("quadrangle_id"); } set { this.setProperty("quadrangle_id", value, 255); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public String Sample_id { get { return this.getProperty<String>("sample_id"); } set { this.setProperty("sample_id", value, 50); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "track")]
        public String Track { get { return this.getProperty<String>("track"); } set { this.setProperty("track", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "photos")]
        public String Photos { get { return this.getProperty<String>("photos"); } set { this.setProperty("photos", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "rationality_sampoint")]
        public String Rationality_sampoint { get { return this.getProperty<String>("rationality_sampoint"); } set { this.setProperty("rationality_sampoint", value, 150); } }

        /// <summary>
        /// The field key keeps a lower-case s ("Synchange_sampoint") while the property is spelled
        /// Synchange_Sampoint; the header key matches the field key.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Synchange_sampoint")]
        public String Synchange_Sampoint { get { return this.getProperty<String>("Synchange_sampoint"); } set { this.setProperty("Synchange_sampoint", value, 50); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "bedrock")]
        public String Bedrock { get { return this.getProperty<String>("bedrock"); } set { this.setProperty("bedrock", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization")]
        public String Mineralization { get { return this.getProperty<String>("mineralization"); } set { this.setProperty("mineralization", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_medium")]
        public String Sample_medium { get { return this.getProperty<String>("sample_medium"); } set { this.setProperty("sample_medium", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_composition")]
        public String Sample_composition { get { return this.getProperty<String>("Sample_composition"); } set { this.setProperty("Sample_composition", value, 150); } }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_weight")]
        public String Sample_weight { get { return this.getProperty<String>("Sample_weight"); } set { this.setProperty("Sample_weight", value, 150); } }

        /// <summary>
        /// Evaluation and Correction take the largest length argument, 250.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "evaluation")]
        public String Evaluation { get { return this.getProperty<String>("evaluation"); } set { this.setProperty("evaluation", value, 250); } }

        /// <summary>
        /// Correction carries AllowEmpty, as does storage_id; no other property in this class does.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "correction")]
        [AllowEmpty]
        public String Correction { get { return this.getProperty<String>("correction"); } set { this.setProperty("correction", value, 250); } }

        /// <summary>
        /// Selftester and Mutualtester carry CellMerge, as do Num and Checkdate.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "selftester")]
        [CellMerge]
        public String Selftester
        {
            get { return this.getProperty<String>("selftester"); }
            set { this.setProperty("selftester", value, 50); }
        }

        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mutualtester")]
        [CellMerge]
        public String Mutualtester
        {
            get { return this.getProperty<String>("mutualtester"); }
            set { this.setProperty("mutualtester", value, 50); }
        }

        /// <summary>
        /// Storage_Time has an Excel header but is also marked Ignore, as are Num, Id, storage_id
        /// and receive_status.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        [Ignore]
        public DateTime Storage_Time 
        {
            get { return this.getProperty<DateTime>("Storage_time"); }
            set { this.setProperty("Storage_time", value); }
        }

        [Ignore]
        [AllowEmpty]
        public String storage_id 
        { 
            get { return this.getProperty<String>("storage_id"); } 
            set { this.setProperty("storage_id", value, 255); } 
        }

        [Ignore]
        public int receive_status
        {
            // receive_status is read and written as an int, with no length argument.
            get { return this.getProperty<int>("receive_status"); }
            set { this.setProperty("receive_status", value); }
        }
    }
}
