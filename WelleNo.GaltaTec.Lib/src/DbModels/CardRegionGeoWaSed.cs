/*
 * Maps one stream-sediment sampling record card to the Card_RegionGeoWaSed table through the PWMIS
 * entity base, and describes how that record is laid out when exported to Excel. The constructor
 * fixes the table and primary key, SetFieldNames supplies the field names, and every persisted
 * property reads and writes its value through getProperty and setProperty under one of those
 * names. Each exported property pairs a column position from ExcelColumnIndex with a header key
 * that ExcelOutputHeaderConverter resolves, and a few add a Formatter for dates or GPS
 * coordinates. The key, storage and receive-status fields carry [Ignore] and no column position.
 */
using Newtonsoft.Json;
using PWMIS.Common;
using PWMIS.DataMap.Entity;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using System;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 水系沉积物测量采样记录卡(Card_RegionGeoWaSed)
    /// </summary>
    [JsonObject, SystemLogInfo("水系沉积物测量采样记录卡")]
    [DataValidationEnabled]
    public class CardRegionGeoWaSed : EntityBase
    {
        /// <summary>
        /// The key name "ID" added here must match, case included, the "ID" entry in SetFieldNames
        /// and the name the Id property passes to getProperty and setProperty.
        /// </summary>
        public CardRegionGeoWaSed()
        {
            this.TableName = "Card_RegionGeoWaSed";
            this.Schema = "";
            this.EntityMap = EntityMapType.Default;
            this.PrimaryKeys.Add("ID");
        }


        #region Persistent Properties


        /// <summary>
        /// Every getter and setter below uses one of these strings verbatim, including the
        /// upper-case "ID" and the mixed-case "Storage_time", so renaming a field means changing
        /// both this list and the property that uses it.
        /// </summary>
        protected override void SetFieldNames()
        {
            // This list is not in Excel column order: orig_id comes before sampbag_id here, while
            // the column indices put sampbag_id at 8 and orig_id at 9. Gravel, sand, clay,
            // checkdate and the storage fields are listed here even though their properties have
            // no column position.
            PropertyNames = new string[]{
            "ID",
            "workarea_name",
            "samdete",
            "quadrangle_name",
            "quadrangle_id",
            "abscissa",
            "ordinate",
            "elevation",
            "sample_id",
            "orig_id",
            "sampbag_id",
            "drainage_level",
            "drainage_type",
            "drainage_condition",
            "drainage_sediment",
            "sampling_layer",
            "sampsubstance",
            "gravel",
            "sand",
            "clay",
            "color",
            "bedrock_outcrop",
            "bedrock_types",
            "catchment_bedrock",
            "mineralization",
            "alteration",
            "contamination",
            "change_information",
            "remarks",
            "sampler",
            "examiner",
            "checkdate",
            "necessary_photos",
            "other_photos",
            "Storage_time","storage_id",
            "receive_status",
            "sample_team"
        };
        }


        /// <summary>
        /// 主键ID (String)
        /// </summary>
        [Ignore]
        public String Id
        {
            // Id uses the same "ID" name that the constructor adds to PrimaryKeys; it has [Ignore]
            // and no header key or column index.
            get { return getProperty<String>("ID"); }
            // String setters pass a length along with the value: 50 here, and 200, 254 or 255
            // elsewhere. The numeric and date setters pass no length.
            set { setProperty("ID", value, 50); }
        }

        /// <summary>
        /// 工作区名称 (String)
        /// </summary>
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public String Workarea_name
        {
            // The header key given to ExcelOutputHeaderConverter is "workareaname", not the field
            // name "workarea_name", so a header key and a stored field name can be renamed
            // separately.
            get { return getProperty<String>("workarea_name"); }
            set { setProperty("workarea_name", value, 255); }
        }

        /// <summary>
        /// 调查日期 (DateTime)
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "samdete")]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime Samdete
        {
            // Samdete is a DateTime shown in column 1 through DateTimeConverter; Checkdate further
            // down is kept as a string and has no formatter.
            get { return getProperty<DateTime>("samdete"); }
            set { setProperty("samdete", value); }
        }

        /// <summary>
        /// 图幅名称 (String)
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public String Quadrangle_name
        {
            get { return getProperty<String>("quadrangle_name"); }
            set { setProperty("quadrangle_name", value, 255); }
        }

        /// <summary>
        /// 图幅编号 (String)
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public String Quadrangle_id
        {
            get { return getProperty<String>("quadrangle_id"); }
            set { setProperty("quadrangle_id", value, 255); }
        }

        /// <summary>
        /// 横坐标 (Double)
        /// </summary>
        [ExcelColumnIndex(4)]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "abscissa")]
        public Double Abscissa
        {
            // Abscissa and Ordinate (columns 4 and 5) both carry GpsExcelStringToDoubleConverter,
            // and they are the only fields with that formatter.
            get { return getProperty<Double>("abscissa"); }
            set { setProperty("abscissa", value); }
        }

        /// <summary>
        /// 纵坐标 (Double)
        /// </summary>
        [ExcelColumnIndex(5)]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "ordinate")]
        public Double Ordinate 
        {
            get { return getProperty<Double>("ordinate"); }
            set { setProperty("ordinate", value); }
        }

        /// <summary>
        /// 海拔[标高] (Double)
        /// </summary>
        [ExcelColumnIndex(6)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "elevation")]
        public Double Elevation 
        {
            // Elevation is a Double like the two coordinates, but it has no Formatter, so column 6
            // has no converter attached.
            get { return getProperty<Double>("elevation"); }
            set { setProperty("elevation", value); }
        }

        /// <summary>
        /// 采样编号 (String)
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public String Sample_id
        {
            // Sample_id takes column 7 and Sampbag_id column 8, but Orig_id, which is declared
            // between them, takes column 9. The indices set the column positions, and declaration
            // order does not.
            get { return getProperty<String>("sample_id"); }
            set { setProperty("sample_id", value, 50); }
        }

        /// <summary>
        /// 原始编号 (String)
        /// </summary>
        [ExcelColumnIndex(9)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "orig_id")]
        [AllowEmpty]
        public String Orig_id
        {
            // Orig_id is one of only four numbered columns marked [AllowEmpty]; the others are
            // Remarks, Other_photos and Examiner. The class itself carries
            // [DataValidationEnabled].
            get { return getProperty<String>("orig_id"); }
            set { setProperty("orig_id", value, 50); }
        }

        /// <summary>
        /// 样品袋编号 (String)
        /// </summary>
        [ExcelColumnIndex(8)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampbag_id")]
        public String Sampbag_id
        {
            get { return getProperty<String>("sampbag_id"); }
            set { setProperty("sampbag_id", value, 50); }
        }

        /// <summary>
        /// 该点水系级别 (String)
        /// </summary>
        [ExcelColumnIndex(10)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "drainage_level")]
        public String Drainage_level
        {
            // Drainage_level through Sampsubstance fill columns 10 to 15 in declaration order, and
            // each passes a length of 50.
            get { return getProperty<String>("drainage_level"); }
            set { setProperty("drainage_level", value, 50); }
        }

        /// <summary>
        /// 流水系统性质 (String)
        /// </summary>
        [ExcelColumnIndex(11)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "drainage_type")]
        public String Drainage_type
        {
            get { return getProperty<String>("drainage_type"); }
            set { setProperty("drainage_type", value, 50); }
        }

        /// <summary>
        /// 样点所处条件 (String)
        /// </summary>
        [ExcelColumnIndex(12)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "drainage_condition")]
        public String Drainage_condition
        {
            get { return getProperty<String>("drainage_condition"); }
            set { setProperty("drainage_condition", value, 50); }
        }

        /// <summary>
        /// 采样水系片 (String)
        /// </summary>
        [ExcelColumnIndex(13)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "drainage_sediment")]
        public String Drainage_sediment
        {
            get { return getProperty<String>("drainage_sediment"); }
            set { setProperty("drainage_sediment", value, 50); }
        }

        /// <summary>
        /// 采样层位 (String)
        /// </summary>
        [ExcelColumnIndex(14)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_layer")]
        public String Sampling_layer
        {
            get { return getProperty<String>("sampling_layer"); }
            set { setProperty("sampling_layer", value, 50); }
        }

        /// <summary>
        /// 采样物质特征 (String)
        /// </summary>
        [ExcelColumnIndex(15)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampsubstance")]
        public String Sampsubstance
        {
            get { return getProperty<String>("sampsubstance"); }
            set { setProperty("sampsubstance", value, 50); }
        }

        /// <summary>
        /// 砾石含量（%） (String)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "gravel")]
        public String Gravel
        {
            // Gravel, Sand and Clay are percentage fields held as strings. Each is marked [Ignore]
            // and has no column index but still carries a header key, and the numbered columns run
            // from Sampsubstance at 15 straight to Color at 16.
            get { return getProperty<String>("gravel"); }
            set { setProperty("gravel", value, 50); }
        }

        /// <summary>
        /// 砂含量（%） (String)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sand")]
        public String Sand
        {
            get { return getProperty<String>("sand"); }
            set { setProperty("sand", value, 50); }
        }

        /// <summary>
        /// 粘土含量（%） (String)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "clay")]
        public String Clay
        {
            get { return getProperty<String>("clay"); }
            set { setProperty("clay", value, 50); }
        }

        /// <summary>
        /// 样品颜色 (String)
        /// </summary>
        [ExcelColumnIndex(16)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "color")]
        public String Color
        {
            // Color, Bedrock_outcrop, Bedrock_types, Catchment_bedrock, Alteration,
            // Change_information and Remarks pass 200 with the value. The drainage fields,
            // Mineralization and Contamination pass 50.
            get { return getProperty<String>("color"); }
            set { setProperty("color", value, 200); }
        }

        /// <summary>
        /// 基岩体裸露状况 (String)
        /// </summary>
        [ExcelColumnIndex(17)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "bedrock_outcrop")]
        public String Bedrock_outcrop
        {
            get { return getProperty<String>("bedrock_outcrop"); }
            set { setProperty("bedrock_outcrop", value, 200); }
        }

        /// <summary>
        /// 采样点处岩石类型 (String)
        /// </summary>
        [ExcelColumnIndex(18)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_bedrock1")]
        public String Bedrock_types
        {
            // The stored field is "bedrock_types" but the header key is "sampling_bedrock1", so
            // searching for one name will not turn up the other.
            get { return getProperty<String>("bedrock_types"); }
            set { setProperty("bedrock_types", value, 200); }
        }

        /// <summary>
        /// 采样点集水域基岩岩性(属性)及地质背景简述 (String)
        /// </summary>
        [ExcelColumnIndex(19)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "catchment_bedrock")]
        public String Catchment_bedrock
        {
            get { return getProperty<String>("catchment_bedrock"); }
            set { setProperty("catchment_bedrock", value, 200); }
        }

        /// <summary>
        /// 宏观蚀变 (String)
        /// </summary>
        [ExcelColumnIndex(20)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization1")]
        public String Mineralization
        {
            // Mineralization uses the header key "mineralization1" and passes 50, while its
            // neighbour Alteration passes 200.
            get { return getProperty<String>("mineralization"); }
            set { setProperty("mineralization", value, 50); }
        }

        /// <summary>
        /// 微观蚀变(30字) (String)
        /// </summary>
        [ExcelColumnIndex(21)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "alteration")]
        public String Alteration
        {
            get { return getProperty<String>("alteration"); }
            set { setProperty("alteration", value, 200); }
        }

        /// <summary>
        /// 环境污染说明 (String)
        /// </summary>
        [ExcelColumnIndex(22)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "PollutionSituationString")]
        public String Contamination
        {
            // Contamination is stored as "contamination", but its header key is
            // "PollutionSituationString", which shares nothing with the field name.
            get { return getProperty<String>("contamination"); }
            set { setProperty("contamination", value, 50); }
        }

        /// <summary>
        /// 任务变更说明 (String)
        /// </summary>
        [ExcelColumnIndex(23)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "change_information")]
        public String Change_information
        {
            get { return getProperty<String>("change_information"); }
            set { setProperty("change_information", value, 200); }
        }

        /// <summary>
        /// 备注 (String)
        /// </summary>
        [ExcelColumnIndex(24)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_notes")]
        [AllowEmpty]
        public String Remarks
        {
            // Remarks and Sampler use the header keys "c_notes" and "c_Investigator".
            // Check2_lndoorgc reuses "c_Investigator" for its check_sampler column, so the text
            // the converter gives that key appears in both exports.
            get { return getProperty<String>("remarks"); }
            set { setProperty("remarks", value, 200); }
        }

        /// <summary>
        /// 必要照片 (String)
        /// </summary>
        [ExcelColumnIndex(25)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "necessary_photos")]
        public String Necessary_photos
        {
            // Necessary_photos and Other_photos are the only fields in this class that pass 254
            // with the value.
            get { return getProperty<String>("necessary_photos"); }
            set { setProperty("necessary_photos", value, 254); }
        }

        /// <summary>
        /// 需要照片 (String)
        /// </summary>
        [ExcelColumnIndex(26)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "other_photos")]
        [AllowEmpty]
        public String Other_photos
        {
            get { return getProperty<String>("other_photos"); }
            set { setProperty("other_photos", value, 254); }
        }

        /// <summary>
        /// 采样人员 (String)
        /// </summary>
        [ExcelColumnIndex(27)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public String Sampler
        {
            get { return getProperty<String>("sampler"); }
            set { setProperty("sampler", value, 50); }
        }

        /// <summary>
        /// 审查人 (String)
        /// </summary>
        [ExcelColumnIndex(28)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "examiner")]
        [AllowEmpty]
        public String Examiner
        {
            // Examiner at column 28 is the last numbered column, and every property after it is
            // marked [Ignore].
            get { return getProperty<String>("examiner"); }
            set { setProperty("examiner", value, 50); }
        }

        /// <summary>
        /// 审查时间 (String)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "checkdate")]
        [AllowEmpty]
        public String Checkdate
        {
            // Checkdate is kept as a string, not a DateTime, and has neither a Formatter nor a
            // column index, unlike Samdete.
            get { return getProperty<String>("checkdate"); }
            set { setProperty("checkdate", value, 50); }
        }

        /// <summary>
        /// 入库时间 (DateTime)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        public DateTime Storage_time
        {
            // "Storage_time" is the only field name here besides "ID" that starts with an
            // upper-case letter, and the getter, the setter and SetFieldNames all spell it that
            // way.
            get { return getProperty<DateTime>("Storage_time"); }
            set { setProperty("Storage_time", value); }
        }

        /// <summary>
        /// 入库登记本（空间数据库）关联ID (String)
        /// </summary>
        [Ignore]
        [AllowEmpty]
        public String storage_id
        {
            // storage_id is [AllowEmpty] and, unlike Storage_time, has no header key.
            get { return getProperty<String>("storage_id"); }
            set { setProperty("storage_id", value, 255); }
        }

        /// <summary>
        /// 样品接收状态（0-未接收/1-已接收/2-已驳回/3-提前上交） (Int32)
        /// </summary>
        [Ignore]
        public Int32 receive_status
        {
            // receive_status is an Int32 whose values 0 to 3 are listed in its summary. It has no
            // header key, and no range check appears here.
            get { return getProperty<Int32>("receive_status"); }
            set { setProperty("receive_status", value); }
        }

        /// <summary>
        /// sample_team has no summary and no header key and is the last name in SetFieldNames. Like
        /// receive_status, it is an Int32 that is set without a length.
        /// </summary>
        [Ignore]
        public Int32 sample_team
        {
            get { return getProperty<Int32>("sample_team"); }
            set { setProperty("sample_team", value); }
        }

        #endregion

    }
}
