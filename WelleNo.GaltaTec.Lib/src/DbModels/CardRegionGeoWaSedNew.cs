/*
 * Maps one row of the Card_RegionGeoWaSed_New table onto typed properties; every property reads
 * and writes through the base class's getProperty/setProperty, keyed by a column-name string that
 * must match an entry in the list built by SetFieldNames. String setters also pass a length
 * argument, mostly 50. Properties with ExcelColumnIndex fix a column order, 0 to 30, and carry a
 * header key that ExcelOutputHeaderConverter resolves. Gravel, Sand and Clay hold no stored value
 * of their own: each decodes one digit of Compostion through the static label array.
 */
using PWMIS.Common;
using PWMIS.DataMap.Entity;

using System;
using System.Linq;
using Newtonsoft.Json;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using DateTimeConverter = WelleNo.GaltaTec.Lib.Converters.DateTimeConverter;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [JsonObject]
    [SystemLogInfo("水系沉积物测量采样记录卡")]
    [DataValidationEnabled]
    public class CardRegionGeoWaSedNew : EntityBase
    {
        /// <summary>
        /// Names the table, leaves the schema empty, maps to a table, and declares "ID" as the
        /// single primary key; that key must match the first entry in the list built by
        /// SetFieldNames.
        /// </summary>
        public CardRegionGeoWaSedNew()
        {
            TableName = @"Card_RegionGeoWaSed_New";
            Schema = "";
            EntityMap = EntityMapType.Table;
            PrimaryKeys.Add("ID");
        }
        /// <summary>
        /// The order and spelling here are the keys the accessors use, so "checkdate",
        /// "storage_id", "receive_status" and "sample_team" stay lower-case to match their
        /// getProperty/setProperty calls; renaming one side alone breaks the mapping for that
        /// column.
        /// </summary>
        protected override void SetFieldNames()
        {
            PropertyNames = new string[]{
                "ID", 
"Project_Name", 
"Date", 
"Code_250K", 
"Name_250K", 
"Code_50K", 
"Name_50K", 
"GPS_DeviceNO", 
"Longitude", 
"Latitude", 
"Elevation", 
"Sample_No", 
"Normal_No", 
"Sample_Type", 
"Version", 
"Topography", 
"Stream_Order", 
"Drainage_Width", 
"Flow", 
"Compostion", 
"Color", 
"Outcrop", 
"Litho_Name", 
"Litho_Sym", 
"Min_Name", 
"Min_Sym", 
"Unit_Name", 
"Unit_Sym", 
"Alte_Name", 
"Alte_Sym", 
"Site_Contam", 
"Change", 
"Note", 
"Photos", 
"Sampler", 
"Reviewer", 
"checkdate", 
"Storage_time", 
"storage_id", 
"receive_status", 
"sample_team",
                };
        }

        /// <summary>
        /// Compostion digits index this array: digit 0 gives "Null 0" and digit 3 gives "Larger
        /// &gt;70%". A digit from 4 to 9 still parses but falls past the end, so ElementAtOrDefault
        /// returns null, not the empty string.
        /// </summary>
        private static readonly string[] cardRegionGeoWaSedSampsubstances = new string[]
        {
            "Null 0",
            "Less <30%",
            "Medium 30%~70%",
            "Larger >70%"
        };

        /// <summary>
        /// Every entry is an empty string, so no column has a readable description.
        /// </summary>
        protected override string[] SetFieldDescriptions()
        {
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
                };
        }

        /// <summary>
        /// ID carries IgnoreAttribute and no ExcelColumnIndex, unlike the numbered columns that
        /// follow.
        /// </summary>
        [IgnoreAttribute]
        public System.String ID { 
            get { return getProperty<System.String>("ID"); }
            set { setProperty("ID",value,50); }
        }
        
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "projectname")]
        public System.String Project_Name {
            get { return getProperty<System.String>("Project_Name"); }
            set { setProperty("Project_Name",value,50); }
        }

        /// <summary>
        /// The only date column with a Formatter; DateTimeConverter shapes its output, while
        /// Checkdate further down is stored as plain text.
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "date")]
        [Formatter(typeof(DateTimeConverter))]
        public System.DateTime Date {
            get { return getProperty<System.DateTime>("Date"); }
            set { setProperty("Date",value); }
        }

        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Code_250K")]
        public System.String Code_250K {
            get { return getProperty<System.String>("Code_250K"); }
            set { setProperty("Code_250K",value,50); }
        }

        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Name_250K")]
        public System.String Name_250K {
            get { return getProperty<System.String>("Name_250K"); }
            set { setProperty("Name_250K",value,50); }
        }

        [ExcelColumnIndex(4)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Code_50K")]
        public System.String Code_50K {
            get { return getProperty<System.String>("Code_50K"); }
            set { setProperty("Code_50K",value,50); }
        }

        [ExcelColumnIndex(5)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Name_50K")]
        public System.String Name_50K {
            get { return getProperty<System.String>("Name_50K"); }
            set { setProperty("Name_50K",value,50); }
        }

        [ExcelColumnIndex(6)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "GPS_DeviceNO")]
        public System.String GPS_DeviceNO {
            get { return getProperty<System.String>("GPS_DeviceNO"); }
            set { setProperty("GPS_DeviceNO",value,50); }
        }

        /// <summary>
        /// Stored as a double, but its header key is "LongitudeString"; Latitude follows the same
        /// pattern.
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "LongitudeString")]
        public System.Double Longitude {
            get { return getProperty<System.Double>("Longitude"); }
            set { setProperty("Longitude",value); }
        }

        [ExcelColumnIndex(8)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "LatitudeString")]
        public System.Double Latitude {
            get { return getProperty<System.Double>("Latitude"); }
            set { setProperty("Latitude",value); }
        }

        /// <summary>
        /// Elevation is a whole number (Int32), so any fractional value is lost before it reaches
        /// this property.
        /// </summary>
        [ExcelColumnIndex(9)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "elevation")]
        public System.Int32 Elevation {
            get { return getProperty<System.Int32>("Elevation"); }
            set { setProperty("Elevation",value); }
        }

        [ExcelColumnIndex(10)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampleNo")]
        public System.String Sample_No {
            get { return getProperty<System.String>("Sample_No"); }
            set { setProperty("Sample_No",value,50); }
        }

        /// <summary>
        /// AllowEmpty marks this as one of the optional columns; Note, Photos, Reviewer, Checkdate,
        /// storage_id and the four _Sym fields carry it too.
        /// </summary>
        [ExcelColumnIndex(11)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "normalNo")]
        [AllowEmpty]
        public System.String Normal_No {
            get { return getProperty<System.String>("Normal_No"); }
            set { setProperty("Normal_No",value,50); }
        }

        [ExcelColumnIndex(12)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampletype")]
        public System.String Sample_Type {
            get { return getProperty<System.String>("Sample_Type"); }
            set { setProperty("Sample_Type",value,50); }
        }

        [ExcelColumnIndex(13)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "version")]
        public System.String Version {
            get { return getProperty<System.String>("Version"); }
            set { setProperty("Version",value,50); }
        }

        [ExcelColumnIndex(14)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "topography")]
        public System.String Topography {
            get { return getProperty<System.String>("Topography"); }
            set { setProperty("Topography",value,50); }
        }

        [ExcelColumnIndex(15)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "streamorder")]
        public System.String Stream_Order {
            get { return getProperty<System.String>("Stream_Order"); }
            set { setProperty("Stream_Order",value,50); }
        }

        [ExcelColumnIndex(16)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "drainage_width")]
        public System.String Drainage_Width {
            get { return getProperty<System.String>("Drainage_Width"); }
            set { setProperty("Drainage_Width",value,50); }
        }

        [ExcelColumnIndex(17)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "flow")]
        public System.String Flow {
            get { return getProperty<System.String>("Flow"); }
            set { setProperty("Flow",value,50); }
        }

        /// <summary>
        /// Holds up to three digits, one each for gravel, sand and clay proportion, read by the
        /// three getters below.
        /// </summary>
        [ExcelColumnIndex(18)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "compostion")]
        public System.String Compostion
        {
            get { return getProperty<System.String>("Compostion"); }
            // Length argument 10, not the 50 used by most string columns, since only a short digit
            // code is expected.
            set { setProperty("Compostion", value, 10); }
        }

        /// <summary>
        /// Computed from Compostion and never stored, so it has no entry in the column list.
        /// </summary>
        [IgnoreAttribute]
        public string Gravel
        {
            get
            {
                // The `?? ""` guard turns a null Compostion into an empty string.
                // ElementAtOrDefault(0) on a string shorter than one character yields '\0', whose
                // text does not parse, so the getter falls back to "". For example, Compostion
                // "213" gives index 2, "Medium 30%~70%".
                if (int.TryParse((Compostion ?? "").ElementAtOrDefault(0).ToString(), out int index))
                {
                    return cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
                }
                return "";
            }
        }
        [IgnoreAttribute]
        public string Sand
        {
            get
            {
                // Same decoding as Gravel but on the second character: with "213" the digit is 1,
                // giving "Less <30%"; with "2" alone the character is '\0' and the result is "".
                if (int.TryParse((Compostion ?? "").ElementAtOrDefault(1).ToString(), out int index))
                {
                    return cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
                }
                return "";
            }
        }
        [IgnoreAttribute]
        public string Clay
        {
            get
            {
                // Reads the third character: "213" gives 3, "Larger >70%". A non-digit there such
                // as "21x" fails to parse and returns "", while "219" parses and returns null.
                if (int.TryParse((Compostion ?? "").ElementAtOrDefault(2).ToString(), out int index))
                {
                    return cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(index);
                }
                return "";
            }
        }

        [ExcelColumnIndex(19)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "color")]
        public System.String Color {
            get { return getProperty<System.String>("Color"); }
            set { setProperty("Color",value,50); }
        }

        [ExcelColumnIndex(20)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "outcrop")]
        public System.String Outcrop {
            get { return getProperty<System.String>("Outcrop"); }
            set { setProperty("Outcrop",value,50); }
        }

        /// <summary>
        /// Only the _Name half of each lithology, mineralization, unit and alteration pair is
        /// exported. The matching _Sym properties have no column index, which is why the index goes
        /// straight from 21 here to 22 on Min_Name.
        /// </summary>
        [ExcelColumnIndex(21)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "site_lithology")]
        public System.String Litho_Name {
            get { return getProperty<System.String>("Litho_Name"); }
            set { setProperty("Litho_Name",value,50); }
        }

        /// <summary>
        /// Symbol paired with Litho_Name; optional and kept out of the Excel column order.
        /// </summary>
        [AllowEmpty]
        public System.String Litho_Sym {
            get { return getProperty<System.String>("Litho_Sym"); }
            set { setProperty("Litho_Sym",value,50); }
        }

        [ExcelColumnIndex(22)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization1")]
        public System.String Min_Name {
            get { return getProperty<System.String>("Min_Name"); }
            set { setProperty("Min_Name",value,50); }
        }

        [AllowEmpty]
        public System.String Min_Sym {
            get { return getProperty<System.String>("Min_Sym"); }
            set { setProperty("Min_Sym",value,50); }
        }

        /// <summary>
        /// Length argument 150, the only name field above 50, since unit names are stored longer
        /// than the others.
        /// </summary>
        [ExcelColumnIndex(23)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "site_geology")]
        public System.String Unit_Name {
            get { return getProperty<System.String>("Unit_Name"); }
            set { setProperty("Unit_Name",value,150); }
        }

        /// <summary>
        /// Symbol paired with Unit_Name, with the usual 50 limit even though the name allows 150.
        /// </summary>
        [AllowEmpty]
        public System.String Unit_Sym {
            get { return getProperty<System.String>("Unit_Sym"); }
            set { setProperty("Unit_Sym",value,50); }
        }

        [ExcelColumnIndex(24)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "alteration")]
        public System.String Alte_Name {
            get { return getProperty<System.String>("Alte_Name"); }
            set { setProperty("Alte_Name",value,50); }
        }

        [AllowEmpty]
        public System.String Alte_Sym {
            get { return getProperty<System.String>("Alte_Sym"); }
            set { setProperty("Alte_Sym",value,50); }
        }

        /// <summary>
        /// Header key "PollutionSituationString" differs from the property name; the converter
        /// looks up the key, not the name.
        /// </summary>
        [ExcelColumnIndex(25)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "PollutionSituationString")]
        public System.String Site_Contam {
            get { return getProperty<System.String>("Site_Contam"); }
            set { setProperty("Site_Contam",value,50); }
        }

        [ExcelColumnIndex(26)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "change_information")]
        public System.String Change {
            get { return getProperty<System.String>("Change"); }
            set { setProperty("Change",value,50); }
        }

        /// <summary>
        /// Note and Photos pass 200 as the length argument, more room than the ordinary 50.
        /// </summary>
        [ExcelColumnIndex(27)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "note")]
        [AllowEmpty]
        public System.String Note {
            get { return getProperty<System.String>("Note"); }
            set { setProperty("Note",value,200); }
        }

        [ExcelColumnIndex(28)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "photos")]
        [AllowEmpty]
        public System.String Photos {
            get { return getProperty<System.String>("Photos"); }
            set { setProperty("Photos",value,200); }
        }

        /// <summary>
        /// Header key "c_Investigator" labels the sampler column.
        /// </summary>
        [ExcelColumnIndex(29)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public System.String Sampler {
            get { return getProperty<System.String>("Sampler"); }
            set { setProperty("Sampler",value,50); }
        }

        /// <summary>
        /// Reviewer is the last numbered column (30); the properties after it have no
        /// ExcelColumnIndex.
        /// </summary>
        [ExcelColumnIndex(30)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "examiner")]
        [AllowEmpty]
        public System.String Reviewer {
            get { return getProperty<System.String>("Reviewer"); }
            set { setProperty("Reviewer",value,50); }
        }

        /// <summary>
        /// Has a dynamic header key but no column index and carries IgnoreAttribute. Its value is
        /// text, not a DateTime, and it uses the lower-case key "checkdate".
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "checkdate")]
        [IgnoreAttribute]
        [AllowEmpty]
        public System.String Checkdate {
            get { return getProperty<System.String>("checkdate"); }
            set { setProperty("checkdate",value,50); }
        }

        /// <summary>
        /// A DateTime like Date, but with no Formatter and no column index.
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        [IgnoreAttribute]
        public System.DateTime Storage_time {
            get { return getProperty<System.DateTime>("Storage_time"); }
            set { setProperty("Storage_time",value); }
        }

        /// <summary>
        /// Length argument 255, the largest in this entity.
        /// </summary>
        [IgnoreAttribute]
        [AllowEmpty]
        public System.String storage_id {
            get { return getProperty<System.String>("storage_id"); }
            set { setProperty("storage_id",value,255); }
        }

        /// <summary>
        /// Integer status column; along with sample_team it carries IgnoreAttribute and has no
        /// header key at all.
        /// </summary>
        [IgnoreAttribute]
        public System.Int32 receive_status {
            get { return getProperty<System.Int32>("receive_status"); }
            set { setProperty("receive_status",value); }
        }

        /// <summary>
        /// Last entry in the column list; its key stays lower-case, matching "sample_team" there.
        /// </summary>
        [IgnoreAttribute]
        public System.Int32 sample_team {
            get { return getProperty<System.Int32>("sample_team"); }
            set { setProperty("sample_team",value); }
        }
    }
}
