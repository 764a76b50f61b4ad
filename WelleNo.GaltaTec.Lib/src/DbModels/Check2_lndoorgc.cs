/*
 * Maps one row of the second-level indoor sample-collection quality check table, Check2_Indoorgc,
 * through the PWMIS entity base and describes its Excel export. The constructor binds the table
 * and the "id" key, SetFieldNames lists the field names, and each persisted property goes through
 * getProperty and setProperty with one of those names. Exported properties carry only a header key
 * for ExcelOutputHeaderConverter and no column index. The review date, material_complete,
 * synquestion, correction_status, signature and Num are marked [CellMerge], while the per-sample
 * fields are not. Num is a plain auto-property outside the entity's field list.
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
    /// 样品采集质量控制记录表（室内/二级)(Check2_Indoorgc)
    /// </summary>
    [Serializable()]
    [SystemLogInfo("样品采集质量控制记录表（室内/二级")]
    [DataValidationEnabled]
    public class Check2_lndoorgc : EntityBase
    {
        /// <summary>
        /// The key here is the lower-case "id", matching the "id" entry in SetFieldNames and the
        /// name the id property uses; CardRegionGeoWaSed uses the upper-case "ID" instead.
        /// </summary>
        public Check2_lndoorgc()
        {
            this.TableName = "Check2_Indoorgc";
            this.Schema = "";
            this.EntityMap = EntityMapType.Default;
            this.PrimaryKeys.Add("id");
        }


        #region Persistent Properties


        /// <summary>
        /// Here the key "id" is not first in the list, since workarea_name, quadrangle_name and
        /// quadrangle_id come before it. Each string must match the name used in its property's
        /// getter and setter, including "Storage_time".
        /// </summary>
        protected override void SetFieldNames()
        {
            PropertyNames = new string[]{
                "workarea_name",
                "quadrangle_name",
                "quadrangle_id",
                "id",
                "checkdate",
                "material_complete",
                "synquestion",
                "correction_status",
                "sample_id",
                "check_sampler",
                "trackconsist",
                "bedrock",
                "alteration",
                "pconsist",
                "photos",
                "evaluation",
                "correction",
                "signature",
                "Storage_time","storage_id",
                "receive_status"};
        }


        /// <summary>
        /// 工作区名称 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "workareaname")]
        public String workarea_name
        {
            get { return getProperty<String>("workarea_name"); }
            set { setProperty("workarea_name", value, 255); }
        }

        /// <summary>
        /// 图幅名称 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_name")]
        public String quadrangle_name
        {
            get { return getProperty<String>("quadrangle_name"); }
            set { setProperty("quadrangle_name", value, 255); }
        }

        /// <summary>
        /// 图幅编号 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "quadrangle_id")]
        public String quadrangle_id
        {
            get { return getProperty<String>("quadrangle_id"); }
            set { setProperty("quadrangle_id", value, 255); }
        }


        /// <summary>
        /// 序号 (Int32)
        /// </summary>
        [Ignore]
        [CellMerge]
        public Int32 Num { get; set; }

        /// <summary>
        /// 数据ID主键 (String)
        /// </summary>
        [Ignore]
        public String id
        {
            // Unlike Num just above, which is an ordinary auto-property not named in
            // SetFieldNames, id is stored through the entity base under "id". It is [Ignore] and
            // has no header key.
            get { return getProperty<String>("id"); }
            set { setProperty("id", value, 50); }
        }

        /// <summary>
        /// 审查日期 (DateTime)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_checkdate")]
        [CellMerge]
        [Formatter(typeof(DateTimeConverter))]
        public DateTime checkdate
        {
            // checkdate is a DateTime with DateTimeConverter and the header key "c_checkdate",
            // whereas the sampling card keeps its checkdate as a string with the header key
            // "checkdate".
            get { return getProperty<DateTime>("checkdate"); }
            set { setProperty("checkdate", value); }
        }

        /// <summary>
        /// 采样资料是否齐全 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "material_complete1")]
        [CellMerge]
        public String material_complete
        {
            // material_complete, synquestion and correction_status each pass 250 with the value
            // and use a header key ending in 1 that differs from the field name. All three are
            // [CellMerge], like checkdate and signature.
            get { return getProperty<String>("material_complete"); }
            set { setProperty("material_complete", value, 250); }
        }

        /// <summary>
        /// 采样现场有无疑问 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "synquestion1")]
        [CellMerge]
        public String synquestion
        {
            get { return getProperty<String>("synquestion"); }
            set { setProperty("synquestion", value, 250); }
        }

        /// <summary>
        /// 有无需要修改 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "correction_status1")]
        [CellMerge]
        public String correction_status
        {
            get { return getProperty<String>("correction_status"); }
            set { setProperty("correction_status", value, 250); }
        }

        /// <summary>
        /// 采样编号 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "sample_id")]
        public String sample_id
        {
            // sample_id and the fields after it up to photos lack [CellMerge], and each of them
            // passes 50 with the value.
            get { return getProperty<String>("sample_id"); }
            set { setProperty("sample_id", value, 50); }
        }

        /// <summary>
        /// 审查人 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "c_Investigator")]
        public String check_sampler
        {
            // check_sampler uses the header key "c_Investigator", the same key the sampling card
            // uses for its Sampler column.
            get { return getProperty<String>("check_sampler"); }
            set { setProperty("check_sampler", value, 50); }
        }

        /// <summary>
        /// 轨迹图 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "track")]
        public String trackconsist
        {
            // trackconsist is stored under "trackconsist", but its header key is just "track".
            get { return getProperty<String>("trackconsist"); }
            set { setProperty("trackconsist", value, 50); }
        }

        /// <summary>
        /// 基岩露头分布图 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "bedrock")]
        public String bedrock
        {
            get { return getProperty<String>("bedrock"); }
            set { setProperty("bedrock", value, 50); }
        }

        /// <summary>
        /// 岩矿蚀变分布图 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "alteration")]
        public String alteration
        {
            get { return getProperty<String>("alteration"); }
            set { setProperty("alteration", value, 50); }
        }

        /// <summary>
        /// 样点分布图 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "pconsist")]
        public String pconsist
        {
            get { return getProperty<String>("pconsist"); }
            set { setProperty("pconsist", value, 50); }
        }

        /// <summary>
        /// 采样点照片 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "photos")]
        public String photos
        {
            get { return getProperty<String>("photos"); }
            set { setProperty("photos", value, 50); }
        }

        /// <summary>
        /// 审核意见 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "evaluation")]
        [AllowEmpty]
        public String evaluation
        {
            // evaluation and correction are the only fields besides storage_id marked
            // [AllowEmpty], and both pass 250.
            get { return getProperty<String>("evaluation"); }
            set { setProperty("evaluation", value, 250); }
        }

        /// <summary>
        /// 修改结论 (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "correction")]
        [AllowEmpty]
        public String correction
        {
            get { return getProperty<String>("correction"); }
            set { setProperty("correction", value, 250); }
        }

        /// <summary>
        /// 审核人（签字） (String)
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "signature")]
        [CellMerge]
        public String signature
        {
            // signature is [CellMerge] like checkdate, but it passes 50 rather than the 250 used
            // by the review fields above.
            get { return getProperty<String>("signature"); }
            set { setProperty("signature", value, 50); }
        }

        /// <summary>
        /// 入库时间 (DateTime)
        /// </summary>
        [Ignore]
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "Storage_time")]
        public DateTime Storage_time
        {
            // Storage_time, storage_id and receive_status use the same field names, types and
            // lengths as in CardRegionGeoWaSed, and this table has no sample_team field.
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
            get { return getProperty<String>("storage_id"); }
            set { setProperty("storage_id", value, 255); }
        }

        /// <summary>
        /// 样品接收状态（0-未接收/1-已接收/2-已驳回/3-提前上交） (Int32)
        /// </summary>
        [Ignore]
        public Int32 receive_status
        {
            // receive_status has [Ignore] and no header key, and it is the last name in
            // SetFieldNames.
            get { return getProperty<Int32>("receive_status"); }
            set { setProperty("receive_status", value); }
        }
        #endregion

    }
}
