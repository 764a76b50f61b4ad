/*
 * Defines the heavy-mineral sampling record card as a PWMIS EntityBase whose properties map onto
 * named fields of the Card_GeocheHMCmeas table. The constructor fixes the table, the mapping type
 * and the primary key. SetFieldNames lists the field keys that every property accessor reads and
 * writes through getProperty and setProperty. The same properties carry Excel attributes:
 * ExcelColumnIndex fixes a column position, ExcelDynamicHeader hands a header key to
 * ExcelOutputHeaderConverter, and Formatter attaches converters for the sampling date and the GPS
 * coordinates. Some fields have no column index and are marked Ignore, among them the gravel, sand
 * and clay shares and the storage fields.
 */
using Newtonsoft.Json;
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
    /// 重砂采样记录卡
    /// </summary>
    [JsonObject]
    [SystemLogInfo("重砂采样记录卡")]
    [DataValidationEnabled]
    public class CardGeocheHMCmeas : EntityBase
    {
        /// <summary>
        /// Sets up the mapping once per instance, so each new card already knows its table and key
        /// before any field is read or written.
        /// </summary>
        public CardGeocheHMCmeas()
        {
            this.TableName = "Card_GeocheHMCmeas";
            this.Schema = "";
            // EntityMapType.Table maps the entity directly onto a database table rather than onto
            // a view or an SQL query.
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            // The key is the field name "ID", which is the first PropertyNames entry and the
            // string the Id accessor uses, not the C# property name Id.
            this.PrimaryKeys.Add("ID");
        }
        protected override void SetFieldNames()
        {
            // Each key used by the accessors below appears in this array with the same spelling
            // and case, 38 in all, so a new property needs its key added here as well. The array
            // order does not set the Excel layout: orig_id comes before sampbag_id here, while
            // ExcelColumnIndex puts Sampbag_id at 8 and Orig_id at 9.
            this.PropertyNames = new string[] { "ID", "workarea_name", "samdete", "quadrangle_name", "quadrangle_id", "abscissa", "ordinate", "elevation", "sample_id", "orig_id", "sampbag_id", "drainage_level", "drainage_type", "drainage_condition", "drainage_sediment", "sampling_location", "sampling_depth", "sampsubstance", "gravel", "sand", "clay", "bedrock_outcrop", "bedrock_types", "catchment_bedrock", "mineralization", "alteration", "main_minerals", "change_information", "remarks", "sampler", "examiner", "checkdate", "necessary_photos", "other_photos", "Storage_time", "storage_id", "receive_status","sample_team" };
        }

        /// <summary>
        /// 主键
        /// </summary>
        [Ignore]
        public String Id
        {
            // Id has no ExcelColumnIndex and is marked Ignore, while the card fields start at
            // column 0 with Workarea_name.
            get { return this.getProperty<string>("ID"); }
            // The third argument is the length limit handed to EntityBase for this string field.
            // Other strings here use 255, 150, 100, 200 or 254, and the numeric and date fields
            // pass no limit.
            set { this.setProperty("ID", value, 50); }
        }

        /// <summary>
        /// 工作区名称
        /// </summary>
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public String Workarea_name
        {
            // The header key "workareaname" has no underscore and is a separate string from the
            // field key workarea_name, so renaming one leaves the other unchanged.
            get { return this.getProperty<string>("workarea_name"); }
            set { this.setProperty("workarea_name", value, 255); }
        }

        /// <summary>
        /// 采样日期
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter),"samdete")]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime Samdete
        {
            // Samdete is a DateTime and is formatted through DateTimeConverter, whereas Checkdate
            // further down is kept as a plain string.
            get { return this.getProperty<DateTime>("samdete"); }
            set { this.setProperty("samdete", value); }
        }

        /// <summary>
        /// 四位图名
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public String Quadrangle_name
        {
            get { return this.getProperty<string>("quadrangle_name"); }
            set { this.setProperty("quadrangle_name", value, 255); }
        }

        /// <summary>
        /// 图幅编号
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public String Quadrangle_id
        {
            get { return this.getProperty<string>("quadrangle_id"); }
            set { this.setProperty("quadrangle_id", value, 255); }
        }

        /// <summary>
        /// X坐标
        /// </summary>
        [ExcelColumnIndex(4)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "abscissa")]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        public double Abscissa
        {
            // Abscissa and Ordinate are doubles that use GpsExcelStringToDoubleConverter as their
            // Formatter. Elevation and Sampling_depth are also doubles but have no Formatter.
            get { return this.getProperty<double>("abscissa"); }
            set { this.setProperty("abscissa", value); }
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        [ExcelColumnIndex(5)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "ordinate")]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        public double Ordinate
        {
            get { return this.getProperty<double>("ordinate"); }
            set { this.setProperty("ordinate", value); }
        }

        /// <summary>
        /// 高程（m）
        /// </summary>
        [ExcelColumnIndex(6)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter),"elevation")]
        public double Elevation
        {
            get { return this.getProperty<double>("elevation"); }
            set { this.setProperty("elevation", value); }
        }

        /// <summary>
        /// 采样位置编号
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public String Sample_id
        {
            get { return this.getProperty<string>("sample_id"); }
            set { this.setProperty("sample_id", value, 50); }
        }

        /// <summary>
        /// 样袋编号
        /// </summary>
        [ExcelColumnIndex(8)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sampbag_id")]
        public String Sampbag_id
        {
            get { return this.getProperty<string>("sampbag_id"); }
            set { this.setProperty("sampbag_id", value, 50); }
        }

        /// <summary>
        /// 正号
        /// </summary>
        [ExcelColumnIndex(9)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "orig_id")]
        [AllowEmpty]
        public String Orig_id
        {
            // Orig_id is one of six properties marked AllowEmpty, along with Remarks,
            // other_photos, Examiner, Checkdate and storage_id. No other property carries that
            // mark.
            get { return this.getProperty<string>("orig_id"); }
            set { this.setProperty("orig_id", value, 50); }
        }
        /// <summary>
        /// 沟谷级别
        /// </summary>
        [ExcelColumnIndex(10)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "drainage_level")]
        public String Drainage_level
        {
            get { return this.getProperty<string>("drainage_level"); }
            set { this.setProperty("drainage_level", value, 50); }
        }

        /// <summary>
        /// 沟谷类型
        /// </summary>
        [ExcelColumnIndex(11)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "drainage_type")]
        public String Drainage_type
        {
            get { return this.getProperty<string>("drainage_type"); }
            set { this.setProperty("drainage_type", value, 50); }
        }

        /// <summary>
        /// 沟谷状况
        /// </summary>
        [ExcelColumnIndex(12)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "drainage_condition")]
        public String Drainage_condition
        {
            get { return this.getProperty<string>("drainage_condition"); }
            set { this.setProperty("drainage_condition", value, 50); }
        }

        /// <summary>
        /// 沟谷沉积物
        /// </summary>
        [ExcelColumnIndex(13)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "drainage_sediment")]
        public String Drainage_sediment
        {
            get { return this.getProperty<string>("drainage_sediment"); }
            set { this.setProperty("drainage_sediment", value, 50); }
        }

        /// <summary>
        /// 采样位置
        /// </summary>
        [ExcelColumnIndex(14)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sampling_location")]
        public String Sampling_location
        {
            // Sampling_location allows 150 characters, the only field with that limit.
            get { return this.getProperty<string>("sampling_location"); }
            set { this.setProperty("sampling_location", value, 150); }
        }

        /// <summary>
        /// 采样深度（m）
        /// </summary>
        [ExcelColumnIndex(15)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sampling_depth")]
        public double Sampling_depth
        {
            get { return this.getProperty<double>("sampling_depth"); }
            set { this.setProperty("sampling_depth", value); }
        }

        /// <summary>
        /// 采样物质
        /// </summary>
        [ExcelColumnIndex(16)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sampsubstance")]
        public String Sampsubstance
        {
            get { return this.getProperty<string>("sampsubstance"); }
            set { this.setProperty("sampsubstance", value, 50); }
        }

        /// <summary>
        /// 砾（%）
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "gravel")]
        [Ignore]
        public String Gravel
        {
            // Gravel, Sand and Clay each have a header key but no ExcelColumnIndex, and they are
            // marked Ignore. Because of this, the column numbers run straight from Sampsubstance
            // at 16 to Bedrock_outcrop at 17. Although the summaries describe them as percentages,
            // they are stored as strings of up to 50 characters.
            get { return this.getProperty<string>("gravel"); }
            set { this.setProperty("gravel", value, 50); }
        }

        /// <summary>
        /// 砂（%）
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sand")]
        [Ignore]
        public String Sand
        {
            get { return this.getProperty<string>("sand"); }
            set { this.setProperty("sand", value, 50); }
        }

        /// <summary>
        /// 泥（%）
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "clay")]
        [Ignore]
        public String Clay
        {
            get { return this.getProperty<string>("clay"); }
            set { this.setProperty("clay", value, 50); }
        }

        /// <summary>
        /// 采样所见基岩露头及其性质
        /// </summary>
        [ExcelColumnIndex(17)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "bedrock_outcrop")]
        public String Bedrock_outcrop
        {
            get { return this.getProperty<string>("bedrock_outcrop"); }
            set { this.setProperty("bedrock_outcrop", value, 100); }
        }

        /// <summary>
        /// 采样所见岩块及其特征
        /// </summary>
        [ExcelColumnIndex(18)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "sampling_bedrock1")]
        public String Bedrock_types
        {
            // This property writes the field bedrock_types, but its header key is
            // "sampling_bedrock1", so the two strings are not interchangeable.
            get { return this.getProperty<string>("bedrock_types"); }
            set { this.setProperty("bedrock_types", value, 100); }
        }

        /// <summary>
        /// 采样上游集水范围内岩性及岩块特征
        /// </summary>
        [ExcelColumnIndex(19)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "catchment_bedrock")]
        public String Catchment_bedrock
        {
            get { return this.getProperty<string>("catchment_bedrock"); }
            set { this.setProperty("catchment_bedrock", value, 100); }
        }

        /// <summary>
        /// 采样所见矿化现象
        /// </summary>
        [ExcelColumnIndex(20)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "mineralization1")]
        public String Mineralization
        {
            // The field key is mineralization, but the header key is "mineralization1". Change
            // either one on its own.
            get { return this.getProperty<string>("mineralization"); }
            set { this.setProperty("mineralization", value, 50); }
        }

        /// <summary>
        /// 采样所见蚀变现象
        /// </summary>
        [ExcelColumnIndex(21)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "alteration")]
        public String Alteration
        {
            get { return this.getProperty<string>("alteration"); }
            set { this.setProperty("alteration", value, 200); }
        }

        /// <summary>
        /// 碎块中的主要矿物
        /// </summary>
        [ExcelColumnIndex(22)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "main_minerals")]
        public String Main_minerals
        {
            get { return this.getProperty<string>("main_minerals"); }
            set { this.setProperty("main_minerals", value, 50); }
        }

        /// <summary>
        /// 可能有关的异常（如洼地）地下水露头（木层）等叙述
        /// </summary>
        [ExcelColumnIndex(23)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "change_information")]
        public String Change_information
        {
            get { return this.getProperty<string>("change_information"); }
            set { this.setProperty("change_information", value, 200); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [ExcelColumnIndex(24)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "c_notes")]
        [AllowEmpty]
        public String Remarks
        {
            // The header key "c_notes" differs from the field key remarks. This property allows
            // 200 characters and may be empty.
            get { return this.getProperty<string>("remarks"); }
            set { this.setProperty("remarks", value, 200); }
        }
        
        /// <summary>
        /// 必须照片路径
        /// </summary>
        [ExcelColumnIndex(25)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "necessary_photos")]
        public String Necessary_photos
        {
            // Necessary_photos and other_photos both hold paths of up to 254 characters in
            // consecutive columns 25 and 26. Only other_photos is marked AllowEmpty.
            get { return this.getProperty<string>("necessary_photos"); }
            set { this.setProperty("necessary_photos", value, 254); }
        }
        
        /// <summary>
        /// 其它附件路径
        /// </summary>
        [ExcelColumnIndex(26)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "other_photos")]
        [AllowEmpty]
        public String other_photos
        {
            // The property name is lowercase like its field key, unlike most properties in this
            // class, so code that refers to it must use other_photos as written.
            get { return this.getProperty<string>("other_photos"); }
            set { this.setProperty("other_photos", value, 254); }
        }

        /// <summary>
        /// 检查人
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "examiner")]
        [ExcelColumnIndex(28)]
        [AllowEmpty]
        public String Examiner
        {
            // Examiner carries ExcelColumnIndex(28), the column after Sampler's.
            get { return this.getProperty<string>("examiner"); }
            set { this.setProperty("examiner", value, 50); }
        }

        /// <summary>
        /// 检查日期
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "checkdate")]
        [Ignore]
        [AllowEmpty]
        public String Checkdate
        {
            // Checkdate has a header key but no ExcelColumnIndex and is marked Ignore. It keeps
            // the check date as a string of up to 50 characters, not as a DateTime like Samdete.
            get { return this.getProperty<string>("checkdate"); }
            set { this.setProperty("checkdate", value, 50); }
        }
        /// <summary>
        /// 采样人
        /// </summary>
        [ExcelColumnIndex(27)]
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public String Sampler
        {
            // The header key "c_Investigator" differs from the field key sampler. Column 27 places
            // this field just before Examiner even though Examiner is declared first.
            get { return this.getProperty<string>("sampler"); }
            set { this.setProperty("sampler", value, 50); }
        }
        
        /// <summary>
        /// 入库时间
        /// </summary>
        [ExcelDynamicHeaderAttribute(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        [Ignore]
        public DateTime Storage_time
        {
            // Apart from "ID", "Storage_time" is the only field key with a capital letter, so it
            // must keep that case to match its PropertyNames entry.
            get { return this.getProperty<DateTime>("Storage_time"); }
            set { this.setProperty("Storage_time", value); }
        }
        
        /// <summary>
        /// 入库编码
        /// </summary>
        [Ignore]
        [AllowEmpty]
        public String storage_id
        {
            // storage_id has no Excel attribute at all and is marked both Ignore and AllowEmpty.
            // It allows up to 255 characters.
            get { return this.getProperty<string>("storage_id"); }
            set { this.setProperty("storage_id", value, 255); }
        }

        /// <summary>
        /// 入库状态
        /// </summary>
        [Ignore]
        public int receive_status
        {
            // receive_status and sample_team are ints that are read and written without a length
            // argument, like the double and DateTime fields. Neither property has an Excel
            // attribute, and both are marked Ignore.
            get { return this.getProperty<int>("receive_status"); }
            set { this.setProperty("receive_status", value); }
        }
        
        /// <summary>
        /// 采样小队
        /// </summary>
        [Ignore]
        public int sample_team
        {
            // sample_team is the last entry in PropertyNames, and its accessor uses the same
            // lowercase key.
            get { return this.getProperty<int>("sample_team"); }
            set { this.setProperty("sample_team", value); }
        }
    }
}
