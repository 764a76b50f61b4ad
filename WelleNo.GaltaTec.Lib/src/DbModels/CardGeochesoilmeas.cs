/*
 * Maps one soil-sampling record card to the Card_Geochesoilmeas table through the PWMIS
 * EntityBase, and describes how each field is laid out as an Excel column. The constructor fixes
 * the table and its single key, SetFieldNames declares the 35 stored field keys, and every
 * property reads and writes its value through getProperty and setProperty under one of those keys.
 * The key strings in the list and in the accessors must match exactly, including case. Attributes
 * on each property give its Excel column index, a header key resolved by
 * ExcelOutputHeaderConverter, an optional formatter, and whether it is ignored or may be left
 * empty.
 */
using Newtonsoft.Json;
using PWMIS.DataMap.Entity;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 土壤测量采样记录卡
    /// </summary>
    [JsonObject, SystemLogInfo("土壤测量采样记录卡"), DataValidationEnabled]
    public class CardGeochesoilmeas : EntityBase
    {
        /// <summary>
        /// 土壤测量采样记录卡
        /// </summary>
        public CardGeochesoilmeas()
        {
            // Queries built from this entity target this table name, so it has to match the
            // database table exactly.
            this.TableName = "Card_Geochesoilmeas";
            this.Schema = "";
            // Maps the entity to a plain table rather than one of the other EntityMapType kinds.
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            // "ID" is the only primary key, and it is the same string the Id property passes to
            // getProperty and setProperty.
            this.PrimaryKeys.Add("ID");
        }

        /// <summary>
        /// Supplies the full set of field keys to the base class. Each accessor below uses one of
        /// these strings, so a new property needs its key added here as well.
        /// </summary>
        protected override void SetFieldNames()
        {
            // The declared size 35 must equal the number of initializer entries or the code does
            // not compile. The order here is not the Excel order: orig_id comes before sampbag_id
            // here, but Sampbag_id has column index 8 and Orig_id has 9.
            this.PropertyNames = new string[35]
            {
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
                "sampling_location",
                "sampling_depth",
                "layer",
                "Sample_composition",
                "gravel",
                "sand",
                "clay",
                "genetic_type",
                "color",
                "sampling_bedrock",
                "periphery_bedrock",
                "mineralization",
                "alteration",
                "change_information",
                "remarks",
                "sampler",
                "examiner",
                "checkdate",
                "necessary_photos",
                "other_photos",
                "Storage_time",
                "storage_id",
                "receive_status",
                "sample_team"
            };
        }

        /// <summary>
        /// ID
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "ID"), Document.Attributes.Common.Ignore]
        public string Id
        {
            get
            {
                // Id has no ExcelColumnIndex and is marked Ignore, so it takes no position in the
                // Excel column layout.
                return this.getProperty<string>("ID");
            }
            set
            {
                // 50 is passed as the length for string values of this key. Each string setter in
                // this class passes its own length, such as 255, 200 or 254.
                this.setProperty("ID", value, 50);
            }
        }

        /// <summary>
        /// 所属工区名称
        /// </summary>
        [ExcelColumnIndex(0), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public string Workarea_name
        {
            get
            {
                // The header key "workareaname" differs from the stored key "workarea_name".
                // Header lookup and storage use separate strings throughout this class, so
                // renaming one does not rename the other.
                return this.getProperty<string>("workarea_name");
            }
            set
            {
                this.setProperty("workarea_name", value, 255);
            }
        }

        /// <summary>
        /// 采样时间
        /// </summary>
        [ExcelColumnIndex(1), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "samdete"), Formatter(typeof(DateTimeConverter))]
        public System.DateTime Samdete
        {
            get
            {
                // Samdete is one of two DateTime fields. Only this one declares a formatter,
                // DateTimeConverter, for its cell value.
                return this.getProperty<System.DateTime>("samdete");
            }
            set
            {
                // Value-type fields are boxed to object and use the setProperty overload with no
                // length argument.
                this.setProperty("samdete", (object)value);
            }
        }

        /// <summary>
        /// 所属图幅名称
        /// </summary>
        [ExcelColumnIndex(2), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public string Quadrangle_name
        {
            get
            {
                return this.getProperty<string>("quadrangle_name");
            }
            set
            {
                this.setProperty("quadrangle_name", value, 255);
            }
        }

        /// <summary>
        /// 所属图幅ID
        /// </summary>
        [ExcelColumnIndex(3), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public string Quadrangle_id
        {
            get
            {
                return this.getProperty<string>("quadrangle_id");
            }
            set
            {
                this.setProperty("quadrangle_id", value, 255);
            }
        }

        /// <summary>
        /// 横坐标
        /// </summary>
        [ExcelColumnIndex(4), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "abscissa"), Formatter(typeof(GpsExcelStringToDoubleConverter))]
        public double Abscissa
        {
            get
            {
                // Abscissa and Ordinate declare GpsExcelStringToDoubleConverter for their cells.
                // Elevation, which is also a double, declares no formatter.
                return this.getProperty<double>("abscissa");
            }
            set
            {
                this.setProperty("abscissa", (object)value);
            }
        }

        /// <summary>
        /// 纵坐标
        /// </summary>
        [ExcelColumnIndex(5), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "ordinate"), Formatter(typeof(GpsExcelStringToDoubleConverter))]
        public double Ordinate
        {
            get
            {
                return this.getProperty<double>("ordinate");
            }
            set
            {
                this.setProperty("ordinate", (object)value);
            }
        }

        /// <summary>
        /// 标高
        /// </summary>
        [ExcelColumnIndex(6), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "elevation")]
        public double Elevation
        {
            get
            {
                // Elevation is a plain double with no formatter, unlike the two coordinates above
                // it.
                return this.getProperty<double>("elevation");
            }
            set
            {
                this.setProperty("elevation", (object)value);
            }
        }

        /// <summary>
        /// 野外编号
        /// </summary>
        [ExcelColumnIndex(7), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public string Sample_id
        {
            get
            {
                // Sample_id has column index 7 and no AllowEmpty, unlike the copy-sample number
                // Orig_id below.
                return this.getProperty<string>("sample_id");
            }
            set
            {
                this.setProperty("sample_id", value, 50);
            }
        }

        /// <summary>
        /// 样品袋码
        /// </summary>
        [ExcelColumnIndex(8), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampbag_id")]
        public string Sampbag_id
        {
            get
            {
                // Sampbag_id takes column 8 even though its key follows orig_id in the field list.
                return this.getProperty<string>("sampbag_id");
            }
            set
            {
                this.setProperty("sampbag_id", value, 50);
            }
        }

        /// <summary>
        /// 副样编号
        /// </summary>
        [ExcelColumnIndex(9), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "orig_id"), AllowEmpty]
        public string Orig_id
        {
            get
            {
                // Orig_id is one of six properties marked AllowEmpty. The others are Remarks,
                // Other_photos, Examiner, Checkdate and storage_id.
                return this.getProperty<string>("orig_id");
            }
            set
            {
                this.setProperty("orig_id", value, 50);
            }
        }

        /// <summary>
        /// 采样点布置
        /// </summary>
        [ExcelColumnIndex(11), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_location")]
        public string Sampling_location
        {
            get
            {
                // Column indexes jump from 9 to 11 here. No property in this class declares index
                // 10.
                return this.getProperty<string>("sampling_location");
            }
            set
            {
                this.setProperty("sampling_location", value, 150);
            }
        }

        /// <summary>
        /// 采样深度(cm)
        /// </summary>
        [ExcelColumnIndex(12), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_depth")]
        public string Sampling_depth
        {
            get
            {
                // The depth is kept as a string of up to 50 characters, not a number, and nothing
                // here parses or checks it.
                return this.getProperty<string>("sampling_depth");
            }
            set
            {
                this.setProperty("sampling_depth", value, 50);
            }
        }

        /// <summary>
        /// 采样层位
        /// </summary>
        [ExcelColumnIndex(13), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "layer")]
        public string Layer
        {
            get
            {
                return this.getProperty<string>("layer");
            }
            set
            {
                this.setProperty("layer", value, 50);
            }
        }

        /// <summary>
        /// 采样组成
        /// </summary>
        [ExcelColumnIndex(14), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_composition1")]
        public string Sample_composition
        {
            get
            {
                // The stored key starts with a capital S, unlike most keys, and the header key
                // adds a trailing "1". Both must stay as written to match the field list and the
                // header lookup.
                return this.getProperty<string>("Sample_composition");
            }
            set
            {
                this.setProperty("Sample_composition", value, 50);
            }
        }

        /// <summary>
        /// 砾石(cm)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "gravel"), Document.Attributes.Common.Ignore]
        public string Gravel
        {
            get
            {
                // Gravel, Sand and Clay are marked Ignore and have no column index. They still
                // have keys in the field list and are read and written like every other field.
                return this.getProperty<string>("gravel");
            }
            set
            {
                this.setProperty("gravel", value, 50);
            }
        }

        /// <summary>
        /// 砂粒(cm)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sand"), Document.Attributes.Common.Ignore]
        public string Sand
        {
            get
            {
                return this.getProperty<string>("sand");
            }
            set
            {
                this.setProperty("sand", value, 50);
            }
        }

        /// <summary>
        /// 粘粒(cm)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "clay"), Document.Attributes.Common.Ignore]
        public string Clay
        {
            get
            {
                return this.getProperty<string>("clay");
            }
            set
            {
                this.setProperty("clay", value, 50);
            }
        }

        /// <summary>
        /// 成土母质类型
        /// </summary>
        [ExcelColumnIndex(15), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "genetic_type")]
        public string Genetic_type
        {
            get
            {
                return this.getProperty<string>("genetic_type");
            }
            set
            {
                this.setProperty("genetic_type", value, 50);
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        [ExcelColumnIndex(16), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "color")]
        public string Color
        {
            get
            {
                return this.getProperty<string>("color");
            }
            set
            {
                this.setProperty("color", value, 50);
            }
        }

        /// <summary>
        /// 采样处岩石
        /// </summary>
        [ExcelColumnIndex(17), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampling_bedrock1")]
        public string Sampling_bedrock
        {
            get
            {
                // Stored as "sampling_bedrock" but looked up for the header as
                // "sampling_bedrock1", with a length of 200.
                return this.getProperty<string>("sampling_bedrock");
            }
            set
            {
                this.setProperty("sampling_bedrock", value, 200);
            }
        }

        /// <summary>
        /// 采样处周围岩石
        /// </summary>
        [ExcelColumnIndex(18), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "periphery_bedrock")]
        public string Periphery_bedrock
        {
            get
            {
                return this.getProperty<string>("periphery_bedrock");
            }
            set
            {
                this.setProperty("periphery_bedrock", value, 200);
            }
        }

        /// <summary>
        /// 矿化
        /// </summary>
        [ExcelColumnIndex(19), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization1")]
        public string Mineralization
        {
            get
            {
                // Like Sampling_bedrock, the header key adds a "1" that the stored key
                // "mineralization" does not have.
                return this.getProperty<string>("mineralization");
            }
            set
            {
                this.setProperty("mineralization", value, 50);
            }
        }

        /// <summary>
        /// 蚀变特征
        /// </summary>
        [ExcelColumnIndex(20), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "alteration")]
        public string Alteration
        {
            get
            {
                // Alteration, Change_information, Remarks and the two bedrock fields share the
                // length 200.
                return this.getProperty<string>("alteration");
            }
            set
            {
                this.setProperty("alteration", value, 200);
            }
        }

        /// <summary>
        /// 变化品系
        /// </summary>
        [ExcelColumnIndex(21), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "change_information")]
        public string Change_information
        {
            get
            {
                return this.getProperty<string>("change_information");
            }
            set
            {
                this.setProperty("change_information", value, 200);
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [ExcelColumnIndex(22), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_notes"), AllowEmpty]
        public string Remarks
        {
            get
            {
                // The header key "c_notes" and the stored key "remarks" are unrelated strings, so
                // each has to be kept in step separately.
                return this.getProperty<string>("remarks");
            }
            set
            {
                this.setProperty("remarks", value, 200);
            }
        }

        /// <summary>
        /// 必要照片
        /// </summary>
        [ExcelColumnIndex(23), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "necessary_photos")]
        public string Necessary_photos
        {
            get
            {
                // Both photo fields pass 254 as their length, not the 255 used for the name and ID
                // fields above.
                return this.getProperty<string>("necessary_photos");
            }
            set
            {
                this.setProperty("necessary_photos", value, 254);
            }
        }

        /// <summary>
        /// 其他照片
        /// </summary>
        [ExcelColumnIndex(24), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "other_photos"), AllowEmpty]
        public string Other_photos
        {
            get
            {
                // Other_photos may be empty, while Necessary_photos above has no AllowEmpty.
                return this.getProperty<string>("other_photos");
            }
            set
            {
                this.setProperty("other_photos", value, 254);
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "examiner"), ExcelColumnIndex(26), AllowEmpty]
        public string Examiner
        {
            get
            {
                // Examiner declares ExcelColumnIndex(26), right after Sampler's 25. Anything that
                // moves either column has to keep these indexes distinct.
                return this.getProperty<string>("examiner");
            }
            set
            {
                this.setProperty("examiner", value, 50);
            }
        }

        /// <summary>
        /// 检查时间
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "checkdate"), Document.Attributes.Common.Ignore, AllowEmpty]
        public string Checkdate
        {
            get
            {
                // Checkdate holds a date as a string of up to 50 characters, not a DateTime. It is
                // also marked Ignore and AllowEmpty and has no column index.
                return this.getProperty<string>("checkdate");
            }
            set
            {
                this.setProperty("checkdate", value, 50);
            }
        }

        /// <summary>
        /// 采样人
        /// </summary>
        [ExcelColumnIndex(25), ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public string Sampler
        {
            get
            {
                // Sampler is declared after Examiner but has the lower column index, 25, and its
                // header key "c_Investigator" does not match its stored key "sampler".
                return this.getProperty<string>("sampler");
            }
            set
            {
                this.setProperty("sampler", value, 50);
            }
        }

        /// <summary>
        /// 入库时间
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time"), Document.Attributes.Common.Ignore]
        public System.DateTime Storage_time
        {
            get
            {
                // The stored key "Storage_time" is capitalised in both the accessors and the field
                // list. The field is marked Ignore and declares no formatter, unlike Samdete.
                return this.getProperty<System.DateTime>("Storage_time");
            }
            set
            {
                this.setProperty("Storage_time", (object)value);
            }
        }

        /// <summary>
        /// 入库编号
        /// </summary>
        [Document.Attributes.Common.Ignore, AllowEmpty]
        public string storage_id
        {
            get
            {
                // The property name is lowercase, matching its key, and it is both ignored for
                // Excel and allowed to be empty.
                return this.getProperty<string>("storage_id");
            }
            set
            {
                this.setProperty("storage_id", value, 255);
            }
        }

        /// <summary>
        /// 入库状态(未入库0 已入库1 已检查2 已通过3)
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public int receive_status
        {
            get
            {
                // The summary lists states 0 to 3, but the property is a plain int, and nothing in
                // this class limits it to those values.
                return this.getProperty<int>("receive_status");
            }
            set
            {
                this.setProperty("receive_status", (object)value);
            }
        }

        /// <summary>
        /// 样品分组
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public int sample_team
        {
            get
            {
                // Like receive_status, this is a boxed int with no length argument, and it is
                // marked Ignore with no Excel column.
                return this.getProperty<int>("sample_team");
            }
            set
            {
                this.setProperty("sample_team", (object)value);
            }
        }
    }
}
