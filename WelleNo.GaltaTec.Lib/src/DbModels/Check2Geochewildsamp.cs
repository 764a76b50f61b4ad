/*
 * Maps one row of the Check2_Geochewildsamp table, keyed by lowercase "id", onto an entity. The
 * base class stores the twenty-one column values, and the entity reaches them by string key
 * through getProperty and setProperty. The properties also carry attributes for spreadsheet
 * output. Most columns get an ExcelColumnIndex and a header key handed to
 * ExcelOutputHeaderConverter, and some add merge, formatting or empty-value markers. The key, the
 * three storage columns and the plain Num counter are marked Ignore. SetFieldNames fixes the table
 * order of the keys, while the ExcelColumnIndex values give a separate column order.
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
    [SystemLogInfo("样品采集质量控制记录表（现场/二级")]
    [DataValidationEnabled]
    public partial class Check2Geochewildsamp : EntityBase
    {
        /// <summary>
        /// The primary key here is lowercase "id", unlike the "ID" used by BaseMapInfo and
        /// DeliverySample. It matches the id property's accessor string and the first PropertyNames
        /// entry.
        /// </summary>
        public Check2Geochewildsamp()
        {
            this.TableName = "Check2_Geochewildsamp";
            this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            this.PrimaryKeys.Add("id");
        }
        protected override void SetFieldNames()
        {
            // The twenty-one keys follow table order, which is not the ExcelColumnIndex order:
            // checkdate is fifth here but has index 0. Mixed casing such as Synchange_sampoint,
            // Sample_weight and Storage_time is part of each key string and is repeated exactly in
            // the matching accessor.
            this.PropertyNames = new string[]{"id" , "workarea_name" , "quadrangle_name" , "quadrangle_id" , "checkdate" , "sample_id" , "check_sampler" , "point_error" , "rationality_sampoint" , "Synchange_sampoint" , "bedrock" , "mineralization" , "sample_medium" , "Sample_composition" , "Sample_weight" , "evaluation" , "correction" , "signature" , "Storage_time" , "storage_id" , "receive_status" } ;
        }

        protected override string[] SetFieldDescriptions()
        {
            // Twenty-one empty descriptions, one per PropertyNames entry and in the same order, so
            // both arrays keep the same length.
            return new string[]{"" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , "" , ""};
        }

        /// <summary>
        /// Num is an ordinary auto-property that is not listed in PropertyNames. Its value lives in
        /// this object rather than among the base class's stored columns. It has no initializer, so
        /// it starts at 0.
        /// </summary>
        [Ignore]
        [CellMerge]
        public int Num { get; set; }

        /// <summary>
        /// 汇交编号 (对应的内部属性为：id )，字符串,50Char，主键，非空。
        /// </summary>
        [Ignore]
        public string id
        {
            // The primary key is marked Ignore, so it carries none of the spreadsheet attributes.
            // Its setter passes 50 as the length.
            get
            {
                return this.getProperty<string>("id");
            }
            set
            {
                this.setProperty("id" , value, 50);
            }
        }

        /// <summary>
        /// 所属工区 (对应的内部属性为：workarea_name )，字符串,255Char，外键 关联【工区名称】关联关系：工区一对样品，非空。
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public string workarea_name
        {
            // The header key "workareaname" has no underscore, unlike the column key
            // workarea_name. This property and quadrangle_name carry a header key but no
            // ExcelColumnIndex.
            get
            {
                return this.getProperty<string>("workarea_name");
            }
            set
            {
                this.setProperty("workarea_name" , value , 255);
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
                this.setProperty("quadrangle_name" , value , 255);
            }
        }

        /// <summary>
        /// 图幅编号 (对应的内部属性为：quadrangle_id )，字符串,255Char，非空。
        /// </summary>
        [ExcelColumnIndex(2)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public string quadrangle_id
        {
            // quadrangle_id takes index 2. No property in this class is given index 1.
            get
            {
                return this.getProperty<string>("quadrangle_id");
            }
            set
            {
                this.setProperty("quadrangle_id" , value , 255);
            }
        }

        /// <summary>
        /// 检查日期 (对应的内部属性为：checkdate )，日期时间或时间戳，非空。
        /// </summary>
        [ExcelColumnIndex(0)]
        [CellMerge]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_checkdate")]
        [Formatter(typeof(DateTimeConverter))]
        [CellMergeBy]
        public System.DateTime checkdate
        {
            // checkdate has index 0, so it is the first indexed column. It is the only property
            // here carrying both CellMerge and CellMergeBy, and its Formatter attribute names
            // DateTimeConverter. Its header key "c_checkdate" is also used by
            // DeliverySample.s_date.
            get
            {
                return this.getProperty<System.DateTime>("checkdate");
            }
            set
            {
                this.setProperty("checkdate" , value);
            }
        }

        /// <summary>
        /// 样品编号 (对应的内部属性为：sample_id )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(3)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public string sample_id
        {
            get
            {
                return this.getProperty<string>("sample_id");
            }
            set
            {
                this.setProperty("sample_id" , value, 50);
            }
        }

        /// <summary>
        /// 检查人 (对应的内部属性为：check_sampler )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(4)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public string check_sampler
        {
            get
            {
                // The header key "c_Investigator" is unrelated in spelling to the column key
                // check_sampler. Search by header key to find this property.
                return this.getProperty<string>("check_sampler");
            }
            set
            {
                this.setProperty("check_sampler" , value, 50);
            }
        }

        /// <summary>
        /// 点位误差 (对应的内部属性为：point_error )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(5)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "point_error")]
        public string point_error
        {
            get
            {
                return this.getProperty<string>("point_error");
            }
            set
            {
                // point_error is stored as text of up to 50 characters, not as a number, so any
                // numeric use needs parsing by the caller.
                this.setProperty("point_error" , value, 50);
            }
        }

        /// <summary>
        /// 采样点布设合理性 (对应的内部属性为：rationality_sampoint )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(6)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "rationality_sampoint")]
        public string rationality_sampoint
        {
            get
            {
                return this.getProperty<string>("rationality_sampoint");
            }
            set
            {
                // rationality_sampoint and the following bedrock, mineralization, sample_medium,
                // Sample_composition and Sample_weight columns pass 150 as their length.
                // Synchange_sampoint passes 50.
                this.setProperty("rationality_sampoint" , value, 150);
            }
        }

        /// <summary>
        /// 夹层组合情况 (对应的内部属性为：Synchange_sampoint )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(7)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Synchange_sampoint")]
        public string Synchange_sampoint
        {
            get
            {
                return this.getProperty<string>("Synchange_sampoint");
            }
            set
            {
                this.setProperty("Synchange_sampoint" , value, 50);
            }
        }

        /// <summary>
        /// 基岩或基岩风化程度 (对应的内部属性为：bedrock )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(8)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "bedrock")]
        public string bedrock
        {
            get
            {
                return this.getProperty<string>("bedrock");
            }
            set
            {
                this.setProperty("bedrock" , value, 150);
            }
        }

        /// <summary>
        /// 异常矿化蚀变 (对应的内部属性为：mineralization )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(9)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "mineralization")]
        public string mineralization
        {
            get
            {
                return this.getProperty<string>("mineralization");
            }
            set
            {
                this.setProperty("mineralization" , value, 150);
            }
        }

        /// <summary>
        /// 样品类型 (对应的内部属性为：sample_medium )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(10)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_medium")]
        public string sample_medium
        {
            get
            {
                return this.getProperty<string>("sample_medium");
            }
            set
            {
                this.setProperty("sample_medium" , value, 150);
            }
        }

        /// <summary>
        /// 样品组分 (对应的内部属性为：Sample_composition )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(11)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_composition")]
        public string Sample_composition
        {
            get
            {
                return this.getProperty<string>("Sample_composition");
            }
            set
            {
                this.setProperty("Sample_composition" , value, 150);
            }
        }

        /// <summary>
        /// 样品采集重量 (对应的内部属性为：Sample_weight )，字符串,150Char，非空。
        /// </summary>
        [ExcelColumnIndex(12)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Sample_weight")]
        public string Sample_weight
        {
            get
            {
                return this.getProperty<string>("Sample_weight");
            }
            set
            {
                // Sample_weight is also stored as text of up to 150 characters rather than a
                // number.
                this.setProperty("Sample_weight" , value, 150);
            }
        }

        /// <summary>
        /// 现场评价建议 (对应的内部属性为：evaluation )，字符串,250Char，非空。
        /// </summary>
        [ExcelColumnIndex(13)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "evaluation")]
        [AllowEmpty]
        public string evaluation
        {
            // evaluation and correction, at indexes 13 and 14, are the only indexed columns here
            // marked AllowEmpty. Both pass 250 as their length.
            get
            {
                return this.getProperty<string>("evaluation");
            }
            set
            {
                this.setProperty("evaluation" , value, 250);
            }
        }

        /// <summary>
        /// 整改情况 (对应的内部属性为：correction )，字符串,250Char，非空。
        /// </summary>
        [ExcelColumnIndex(14)]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "correction")]
        [AllowEmpty]
        public string correction
        {
            get
            {
                return this.getProperty<string>("correction");
            }
            set
            {
                this.setProperty("correction" , value, 250);
            }
        }

        /// <summary>
        /// 检查员签名 (对应的内部属性为：signature )，字符串,50Char，非空。
        /// </summary>
        [ExcelColumnIndex(15)]
        [CellMerge]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "signature")]
        public string signature
        {
            // signature has index 15, the highest in this class, and carries CellMerge as Num and
            // checkdate do.
            get
            {
                return this.getProperty<string>("signature");
            }
            set
            {
                this.setProperty("signature" , value, 50);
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
                // Storage_time has a header key but is also marked Ignore. It, storage_id and
                // receive_status have no ExcelColumnIndex.
                return this.getProperty<System.DateTime>("Storage_time");
            }
            set
            {
                this.setProperty("Storage_time" , value);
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
                // storage_id is the only Ignore column also marked AllowEmpty. It passes 255 as
                // its length.
                return this.getProperty<string>("storage_id");
            }
            set
            {
                this.setProperty("storage_id" , value, 255);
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
                // Per its summary, 1 means the record was stored and 0 means it failed. The value
                // is a 32-bit int, and its setter passes no length.
                return this.getProperty<int>("receive_status");
            }
            set
            {
                this.setProperty("receive_status" , value);
            }
        }
    }
}
