/*
 * Maps one row of the Delivery_Sample table, keyed by "ID", onto an entity. The base class stores
 * the fifteen column values under string keys. The properties also carry attributes for
 * spreadsheet output. Exported properties use ExcelColumnIndex values 0 through 7 and header keys
 * handed to ExcelOutputHeaderConverter, and some add merge, date-formatting or empty-value
 * markers. The key and the three storage columns are marked Ignore. So are the counters No and
 * Num, which are plain properties held in the object and initialised to 1.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using System;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("野外样品交接记录表")]
    [DataValidationEnabled]
    public partial class DeliverySample : EntityBase
    {
        /// <summary>
        /// No and Num are auto-properties with the initializer 1 and are not listed in
        /// PropertyNames. Their values live in this object, and every new instance starts both at
        /// 1. Num also carries CellMerge.
        /// </summary>
        [Ignore]
        public int No { get; set; } = 1;

        [Ignore]
        [CellMerge]
        public int Num { get; set; } = 1;

        /// <summary>
        /// The key "ID" is uppercase here and matches the ID accessor string and the first
        /// PropertyNames entry. The schema is empty, as in Check2Geochewildsamp.
        /// </summary>
        public DeliverySample()
        {
            this.TableName = "Delivery_Sample";
            this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            this.PrimaryKeys.Add("ID");
        }
        protected override void SetFieldNames()
        {
            // The fifteen keys follow table order, not the ExcelColumnIndex order. For example,
            // s_date is fifth here but has index 0, and sampgiver is tenth but has index 7.
            this.PropertyNames = new string[]{"ID"
 , "workarea"
 , "quadrangle_name"
 , "quadrangle_id"
 , "s_date"
 , "sampletype"
 , "Sample_weight"
 , "sampbag_id"
 , "sample_id"
 , "sampgiver"
 , "sampreceiver"
 , "Remark"
 , "Storage_time"
 , "storage_id"
 , "receive_status" };
        }

        protected override string[] SetFieldDescriptions()
        {
            // Fifteen empty descriptions, one per PropertyNames entry and in the same order.
            return new string[]{""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""
 , ""};
        }

        /// <summary>
        /// 编号 (对应的内部属性为：ID )，字符串,50Char，主键。
        /// </summary>
        [Ignore]
        public string ID
        {
            get
            {
                return this.getProperty<string>("ID");
            }
            set
            {
                // ID passes 50 as its length, the same as Check2Geochewildsamp.id.
                this.setProperty("ID", value, 50);
            }
        }

        /// <summary>
        /// 所属工区 (对应的内部属性为：workarea )，字符串,255Char。
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public string workarea
        {
            // The column key is "workarea", but the header key is "workareaname", which
            // Check2Geochewildsamp also uses for its workarea_name column.
            get
            {
                return this.getProperty<string>("workarea");
            }
            set
            {
                this.setProperty("workarea", value, 255);
            }
        }

        /// <summary>
        /// 图幅名称 (对应的内部属性为：quadrangle_name )，字符串,255Char，非空。
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public string quadrangle_name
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
        /// 图幅编号 (对应的内部属性为：quadrangle_id )，字符串,255Char，非空。
        /// </summary>
        [ExcelColumnIndex(1)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public string quadrangle_id
        {
            // quadrangle_id takes index 1. quadrangle_name, like workarea, has a header key but no
            // index.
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
        /// 日期 (对应的内部属性为：s_date )，日期时间或时间戳。
        /// </summary>
        [ExcelColumnIndex(0)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_checkdate")]
        [Formatter(typeof(DateTimeConverter))]
        [CellMergeBy]
        public System.DateTime s_date
        {
            // s_date shares the header key "c_checkdate", the DateTimeConverter Formatter and
            // CellMergeBy with Check2Geochewildsamp.checkdate, but it has no CellMerge.
            get
            {
                return this.getProperty<System.DateTime>("s_date");
            }
            set
            {
                this.setProperty("s_date", value);
            }
        }

        /// <summary>
        /// 样品编号 (对应的内部属性为：sample_id )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public string sample_id
        {
            get
            {
                return this.getProperty<string>("sample_id");
            }
            set
            {
                this.setProperty("sample_id", value, 50);
            }
        }

        /// <summary>
        /// 样品袋编号 (对应的内部属性为：sampbag_id )，字符串,50Char。
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampbag_id")]
        public string sampbag_id
        {
            get
            {
                return this.getProperty<string>("sampbag_id");
            }
            set
            {
                this.setProperty("sampbag_id", value, 50);
            }
        }

        /// <summary>
        /// 样品类别 (对应的内部属性为：sampletype )，字符串,50Char。
        /// </summary>
        [ExcelColumnIndex(4)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampletype")]
        public string sampletype
        {
            get
            {
                return this.getProperty<string>("sampletype");
            }
            set
            {
                this.setProperty("sampletype", value, 50);
            }
        }

        /// <summary>
        /// 送样人 (对应的内部属性为：sampgiver )，字符串,50Char。
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampgiver")]
        [CellMerge]
        public string sampgiver
        {
            // sampgiver is declared before Sample_weight but has index 7, the highest here, so
            // declaration order does not give column order.
            get
            {
                return this.getProperty<string>("sampgiver");
            }
            set
            {
                this.setProperty("sampgiver", value, 50);
            }
        }

        /// <summary>
        /// 样品重量 (对应的内部属性为：Sample_weight )，字符串,50Char。
        /// </summary>
        [ExcelColumnIndex(5)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_weight")]
        public string Sample_weight
        {
            get
            {
                return this.getProperty<string>("Sample_weight");
            }
            set
            {
                // Sample_weight is text of up to 50 characters here, compared with 150 in
                // Check2Geochewildsamp.
                this.setProperty("Sample_weight", value, 50);
            }
        }

        /// <summary>
        /// 接样人 (对应的内部属性为：sampreceiver )，字符串,50Char。
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sampreceiver")]
        [CellMerge]
        public string sampreceiver
        {
            // sampreceiver has a header key and CellMerge but no ExcelColumnIndex.
            get
            {
                return this.getProperty<string>("sampreceiver");
            }
            set
            {
                this.setProperty("sampreceiver", value, 50);
            }
        }

        /// <summary>
        /// 备注 (对应的内部属性为：Remark )，字符串,250Char。
        /// </summary>
        [ExcelColumnIndex(6)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_notes")]
        [CellMerge]
        [AllowEmpty]
        public string Remark
        {
            // Remark, at index 6, is the only exported column here marked AllowEmpty, and it
            // passes 250 as its length.
            get
            {
                return this.getProperty<string>("Remark");
            }
            set
            {
                this.setProperty("Remark", value, 250);
            }
        }

        /// <summary>
        /// 入库时间 (对应的内部属性为：Storage_time )，日期时间或时间戳，非空。
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        [Ignore]
        public System.DateTime Storage_time
        {
            get
            {
                return this.getProperty<System.DateTime>("Storage_time");
            }
            set
            {
                this.setProperty("Storage_time", value);
            }
        }

        /// <summary>
        /// 入库id (对应的内部属性为：storage_id )，字符串,255Char，非空。
        /// </summary>
        [Ignore]
        [AllowEmpty]
        public string storage_id
        {
            get
            {
                // storage_id is marked both Ignore and AllowEmpty and passes 255 as its length.
                // Storage_time and receive_status are also Ignore, without AllowEmpty.
                return this.getProperty<string>("storage_id");
            }
            set
            {
                this.setProperty("storage_id", value, 255);
            }
        }

        /// <summary>
        /// 入库状态 1-成功 0-失败 (对应的内部属性为：receive_status )，整数(32位)，非空。
        /// </summary>
        [Ignore]
        public int receive_status
        {
            get
            {
                // Per its summary, 1 means stored and 0 means failed. The value is a 32-bit int,
                // and its setter passes no length.
                return this.getProperty<int>("receive_status");
            }
            set
            {
                this.setProperty("receive_status", value);
            }
        }
    }
}
