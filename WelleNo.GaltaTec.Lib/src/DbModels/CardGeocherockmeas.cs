/*
 * Maps one row of the Card_Geocherockmeas table, which the class summary calls a rock sampling
 * record card, onto a PWMIS entity that has no C# fields of its own. The constructor sets the
 * table and key. SetFieldNames supplies the column list. Each property reads and writes its value
 * by column name through the base class's getProperty and setProperty, so a name must match in
 * both places. Class attributes mark the entity for JSON, system logging and data validation.
 * Property attributes give each field an Excel index, a header key, an optional value converter
 * and AllowEmpty or IgnoreAttribute markers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using PWMIS.Core.Extensions;
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using PWMIS.Common;
using Newtonsoft.Json;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Word;
using WelleNo.Document.Attributes.Excel;
using DateTimeConverter = WelleNo.GaltaTec.Lib.Converters.DateTimeConverter;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 岩石采样记录卡 
    /// </summary>
    [JsonObject]
    [SystemLogInfo("岩石采样记录卡")]
    [DataValidationEnabled]
    public class CardGeocherockmeas : EntityBase
    {
        /// <summary>
        /// Sets the mapping the base class uses for this instance; nothing here depends on property
        /// values, so it runs before any are set.
        /// </summary>
        public CardGeocherockmeas()
        {
            this.TableName = "Card_Geocherockmeas" ;
            this.Schema = "";
            // EntityMapType.Table maps the entity straight onto the table named above.
            this.EntityMap = EntityMapType.Table;
            // ID is the sole primary key column, spelled in capitals exactly as the Id property
            // reads and writes it.
            this.PrimaryKeys.Add("ID");
        }

        /// <summary>
        /// The base class calls this override to learn the full column list. Each string must equal
        /// the name a property passes to getProperty or setProperty, so a new column needs both an
        /// entry here and a matching property.
        /// </summary>
        protected override void SetFieldNames()
        {
            // The list holds 32 names, and its order differs from the Excel order below: orig_id
            // comes before sampbag_id here, but sampbag_id has index 8 and orig_id has index 9.
            this.PropertyNames = new string[] {"ID","workarea_name","samdete","quadrangle_name","quadrangle_id","abscissa","ordinate","elevation","sample_id","orig_id","sampbag_id","sampling_location","weathered","sampling_approach","color","bedrock_outcrop","sampling_bedrock","periphery_bedrock","mineralization","alteration","contamination","change_information","remarks","sampler","examiner","checkdate", "necessary_photos", "other_photos", "Storage_time", "storage_id", "receive_status", "sample_team"};
        }


        /// <summary>
        /// ID field
        /// </summary>
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        public string Id
        {
            get { return this.getProperty<string>("ID"); }
            // For string columns a third argument is passed, 50 here. The DateTime, double and int
            // columns use the two-argument overload with no such value.
            set { this.setProperty("ID", value,50); }
        }

        /// <summary>
        /// workarea_name field
        /// </summary>
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public string Workarea_name
        {
            // ExcelColumnIndex values run from 0 to 24 over the indexed properties, with no gaps
            // or repeats. Inserting a new indexed column means renumbering every property after
            // it. The header key "workareaname" is separate from the column name workarea_name.
            get { return this.getProperty<string>("workarea_name"); }
            set { this.setProperty("workarea_name", value,255); }
        }

        /// <summary>
        /// samdete field
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "samdete")]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime Samdete
        {
            // DateTimeConverter in the Formatter attribute is the using alias for
            // WelleNo.GaltaTec.Lib.Converters.DateTimeConverter. The alias is needed because
            // System.ComponentModel, also imported, has a type of the same name.
            get { return this.getProperty<DateTime>("samdete"); }
            set { this.setProperty("samdete", value); }
        }

        /// <summary>
        /// quadrangle_name field
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public string Quadrangle_name
        {
            get { return this.getProperty<string>("quadrangle_name"); }
            set { this.setProperty("quadrangle_name", value,255); }
        }

        /// <summary>
        /// quadrangle_id field
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public string Quadrangle_id
        {
            get { return this.getProperty<string>("quadrangle_id"); }
            set { this.setProperty("quadrangle_id", value,255); }
        }

        /// <summary>
        /// abscissa field
        /// </summary>
        [ExcelColumnIndex(4)]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "abscissa")]
        public double Abscissa
        {
            // Abscissa and ordinate go through GpsExcelStringToDoubleConverter, while elevation,
            // also a double, has no Formatter at all.
            get { return this.getProperty<double>("abscissa"); }
            set { this.setProperty("abscissa", value); }
        }

        /// <summary>
        /// ordinate field
        /// </summary>
        [ExcelColumnIndex(5)]
        [Formatter(typeof(GpsExcelStringToDoubleConverter))]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "ordinate")]
        public double Ordinate
        {
            get { return this.getProperty<double>("ordinate"); }
            set { this.setProperty("ordinate", value); }
        }

        /// <summary>
        /// elevation field
        /// </summary>
        [ExcelColumnIndex(6)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "elevation")]
        public double Elevation
        {
            // Elevation has no Formatter, unlike the coordinates at indexes 4 and 5, so changing
            // the GPS converter does not affect this column.
            get { return this.getProperty<double>("elevation"); }
            set { this.setProperty("elevation", value); }
        }

        /// <summary>
        /// sample_id field
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public string Sample_id
        {
            get { return this.getProperty<string>("sample_id"); }
            // Sample and bag numbers pass 50 as their length value, where the workarea and
            // quadrangle names pass 255.
            set { this.setProperty("sample_id", value,50); }
        }

        /// <summary>
        /// sampbag_id field
        /// </summary>
        [ExcelColumnIndex(8)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampbag_id")]
        public string Sampbag_id
        {
            // Sampbag_id is declared before Orig_id and takes index 8, while the column list puts
            // orig_id first.
            get { return this.getProperty<string>("sampbag_id"); }
            set { this.setProperty("sampbag_id", value,50); }
        }

        /// <summary>
        /// orig_id field
        /// </summary>
        [ExcelColumnIndex(9)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "orig_id")]
        [AllowEmpty]
        public string Orig_id
        {
            // AllowEmpty appears on orig_id, remarks, other_photos, examiner, checkdate and
            // storage_id; no other property carries it.
            get { return this.getProperty<string>("orig_id"); }
            set { this.setProperty("orig_id", value,50); }
        }

        /// <summary>
        /// sampling_location field
        /// </summary>
        [ExcelColumnIndex(10)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_location")]
        public string Sampling_location
        {
            get { return this.getProperty<string>("sampling_location"); }
            set { this.setProperty("sampling_location", value,150); }
        }

        /// <summary>
        /// weathered field
        /// </summary>
        [ExcelColumnIndex(11)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "weathered")]
        public string Weathered
        {
            get { return this.getProperty<string>("weathered"); }
            set { this.setProperty("weathered", value,150); }
        }

        /// <summary>
        /// sampling_approach field
        /// </summary>
        [ExcelColumnIndex(12)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_approach")]
        public string Sampling_approach
        {
            get { return this.getProperty<string>("sampling_approach"); }
            set { this.setProperty("sampling_approach", value,50); }
        }

        /// <summary>
        /// bedrock_outcrop field
        /// </summary>
        [ExcelColumnIndex(13)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "bedrock_outcrop")]
        public string Bedrock_outcrop
        {
            get { return this.getProperty<string>("bedrock_outcrop"); }
            set { this.setProperty("bedrock_outcrop", value,200); }
        }

        /// <summary>
        /// color field
        /// </summary>
        [ExcelColumnIndex(14)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "color")]
        public string Color
        {
            // Color has index 14, after bedrock_outcrop at 13, although the column list puts color
            // before bedrock_outcrop.
            get { return this.getProperty<string>("color"); }
            set { this.setProperty("color", value,50); }
        }

        /// <summary>
        /// sampling_bedrock field
        /// </summary>
        [ExcelColumnIndex(15)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_bedrock1")]
        public string Sampling_bedrock
        {
            // The header key is sampling_bedrock1, with a trailing 1 that the column name lacks;
            // mineralization uses mineralization1 in the same way.
            get { return this.getProperty<string>("sampling_bedrock"); }
            set { this.setProperty("sampling_bedrock", value,200); }
        }

        /// <summary>
        /// periphery_bedrock field
        /// </summary>
        [ExcelColumnIndex(16)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "periphery_bedrock")]
        public string Periphery_bedrock
        {
            get { return this.getProperty<string>("periphery_bedrock"); }
            set { this.setProperty("periphery_bedrock", value,200); }
        }

        /// <summary>
        /// mineralization field
        /// </summary>
        [ExcelColumnIndex(17)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization1")]
        public string Mineralization
        {
            get { return this.getProperty<string>("mineralization"); }
            set { this.setProperty("mineralization", value,50); }
        }

        /// <summary>
        /// alteration field
        /// </summary>
        [ExcelColumnIndex(18)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "alteration")]
        public string Alteration
        {
            get { return this.getProperty<string>("alteration"); }
            set { this.setProperty("alteration", value,200); }
        }

        /// <summary>
        /// contamination field
        /// </summary>
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "PollutionSituationString")]
        public string Contamination
        {
            // Contamination has a header key but carries IgnoreAttribute and no ExcelColumnIndex.
            // Checkdate and Storage_time share the same combination.
            get { return this.getProperty<string>("contamination"); }
            set { this.setProperty("contamination", value,50); }
        }

        /// <summary>
        /// change_information field
        /// </summary>
        [ExcelColumnIndex(19)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "change_information")]
        public string Change_information
        {
            get { return this.getProperty<string>("change_information"); }
            // Change_information passes 200 as its length value, like the bedrock and alteration
            // columns.
            set { this.setProperty("change_information", value,200); }
        }

        /// <summary>
        /// remarks field
        /// </summary>
        [ExcelColumnIndex(20)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_notes")]
        [AllowEmpty]
        public string Remarks
        {
            // The header key c_notes differs from the column name remarks; sampler likewise uses
            // c_Investigator.
            get { return this.getProperty<string>("remarks"); }
            // Remarks passes 50, a quarter of the 200 passed for change_information just above.
            set { this.setProperty("remarks", value,50); }
        }

        /// <summary>
        /// necessary_photos field
        /// </summary>
        [ExcelColumnIndex(21)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "necessary_photos")]
        public string Necessary_photos
        {
            get { return this.getProperty<string>("necessary_photos"); }
            // Both photo columns pass 254, one less than the 255 used for the name columns and
            // storage_id.
            set { this.setProperty("necessary_photos", value,254); }
        }

        /// <summary>
        /// other_photos field
        /// </summary>
        [ExcelColumnIndex(22)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "other_photos")]
        [AllowEmpty]
        public string Other_photos
        {
            get { return this.getProperty<string>("other_photos"); }
            set { this.setProperty("other_photos", value,254); }
        }

        /// <summary>
        /// examiner field
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "examiner")]
        [ExcelColumnIndex(24)]
        [AllowEmpty]
        public string Examiner
        {
            // Examiner is declared before Sampler but has index 24, while Sampler has 23. The
            // index values, not declaration order, place sampler before examiner.
            get { return this.getProperty<string>("examiner"); }
            set { this.setProperty("examiner", value,50); }
        }

        /// <summary>
        /// checkdate field
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "checkdate")]
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        [AllowEmpty]
        public string Checkdate
        {
            // Checkdate is held as a string with length value 50, not as a DateTime like samdete
            // and Storage_time, so no date Formatter is attached to it.
            get { return this.getProperty<string>("checkdate"); }
            set { this.setProperty("checkdate", value,50); }
        }

        /// <summary>
        /// sampler field
        /// </summary>
        [ExcelColumnIndex(23)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public string Sampler
        {
            get { return this.getProperty<string>("sampler"); }
            set { this.setProperty("sampler", value,50); }
        }

        /// <summary>
        /// Storage_time field
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        public DateTime Storage_time
        {
            // Storage_time keeps its uppercase S in both getProperty and setProperty, spelled
            // exactly as in SetFieldNames.
            get { return this.getProperty<DateTime>("Storage_time"); }
            set { this.setProperty("Storage_time", value); }
        }

        /// <summary>
        /// storage_id field
        /// </summary>
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        [AllowEmpty]
        public string storage_id
        {
            // The storage_id, receive_status and sample_team properties use lowercase C# names
            // identical to their columns. Each carries IgnoreAttribute and has no Excel index.
            get { return this.getProperty<string>("storage_id"); }
            set { this.setProperty("storage_id", value,255); }
        }

        /// <summary>
        /// receive_status field
        /// </summary>
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        public int receive_status
        {
            // Receive_status is an int, so setProperty takes no length value; the same holds for
            // sample_team below.
            get { return this.getProperty<int>("receive_status"); }
            set { this.setProperty("receive_status", value); }
        }

        /// <summary>
        /// sample_team field
        /// </summary>
        [WelleNo.Document.Attributes.Common.IgnoreAttribute]
        public int sample_team
        {
            // Sample_team is the last entry in SetFieldNames. A column added after it needs a new
            // name there and a new property here.
            get { return this.getProperty<int>("sample_team"); }
            set { this.setProperty("sample_team", value); }
        }

    }
}
