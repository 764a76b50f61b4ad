/*
 * Maps one row of Check3_Indoorgc, the third-level indoor check of sample collection, onto a PWMIS
 * entity. The constructor sets the table name, the table mapping and the primary key id.
 * SetFieldNames lists 24 column names, and every mapped property goes through getProperty and
 * setProperty of EntityBase by one of those names. The record holds the first check of material
 * completeness and its correction. A second group of c2_ fields holds the second check, followed
 * by the per-sample results. The class carries the Newtonsoft JsonObject attribute for JSON
 * serialization. Unlike the field check record, it sets no Excel column indexes and has no
 * SetFieldDescriptions override.
 */
using System;


using PWMIS.Common;
using PWMIS.DataProvider.Data;
using PWMIS.DataProvider;
using PWMIS.DataMap.Entity;
using PWMIS.DataMap;

using Newtonsoft.Json;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 500.总体商定书/8-样品采集质量控制过程的考核评估/三级/2-样品采集质量控制过程的考核评估（室内）记载表
    /// </summary>
    [Serializable]
    [JsonObject]
    [Aop.SystemLogInfo("样品采集质量控制记录表（室内/三级")]
    [WelleNo.GaltaTec.Lib.Utility.DataValidationEnabled]
    public class Check3_lndoorgc : EntityBase
    {
        /// <summary>
        /// The mapping uses this TableName string, Check3_Indoorgc, not the class name. Both must
        /// be kept as they are when the table or the class is renamed.
        /// </summary>
        public Check3_lndoorgc()
        {
            this.TableName = "Check3_Indoorgc";
            this.Schema = "";
            this.EntityMap = EntityMapType.Table;
            PrimaryKeys.Add("id");
        }

        /// <summary>
        /// id is fourth in this list rather than first. The primary key is chosen by name in the
        /// constructor, so its position in the list does not change which column is the key.
        /// </summary>
        protected override void SetFieldNames()
        {
            this.PropertyNames = new string[] {"workarea_name","quadrangle_name","quadrangle_id","id","checkdate","material_complete","synquestion","correction_status","c2_material_complete","c2_synquestion","c2_correction_status","sample_id","check_sampler","trackconsist","bedrock","alteration","pconsist","photos","evaluation","correction","signature","Storage_time","storage_id","receive_status"};
        }

        /// <summary>
        /// 工作区名称
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "workareaname")]
        public String workarea_name
        {
            get
            {
                // Like every getter in this class, this reads by the exact name listed in
                // SetFieldNames. The literal here and the list entry must change together.
                return getProperty<String>("workarea_name");
            }
            set
            {
                // The area and sheet fields pass length 255, the widest text length in this class.
                setProperty("workarea_name", value, 255);
            }
        }
        /// <summary>
        /// 图幅名
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "quadrangle_name")]
        public String quadrangle_name
        {
            get
            {
                return getProperty<String>("quadrangle_name");
            }
            set
            {
                setProperty("quadrangle_name", value, 255);
            }
        }
        /// <summary>
        /// 图幅代码
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "quadrangle_id")]
        public String quadrangle_id
        {
            get
            {
                return getProperty<String>("quadrangle_id");
            }
            set
            {
                setProperty("quadrangle_id", value, 255);
            }
        }
        /// <summary>
        /// 编号
        /// </summary>
        [Document.Attributes.Common.Ignore]
        [Document.Attributes.Common.CellMerge]
        public int Num { get; set; }
        /// <summary>
        /// 记录ID
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public String id
        {
            get
            {
                // id is the primary key registered in the constructor. It is marked Ignore, so it
                // is left out of the exported document, as Num is.
                return getProperty<String>("id");
            }
            set
            {
                setProperty("id", value, 50);
            }
        }
        /// <summary>
        /// 检查时间
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "c_checkdate")]
        [Document.Attributes.Common.CellMerge]
        [Document.Attributes.Common.Formatter(typeof(Converters.DateTimeConverter))]
        public DateTime checkdate
        {
            // The header key c_checkdate differs from the field name. Unlike the field check
            // record, this date has no CellMergeBy and no column index, but it still uses
            // DateTimeConverter and CellMerge.
            get
            {
                return getProperty<DateTime>("checkdate");
            }
            set
            {
                setProperty("checkdate", value);
            }
        }
        /// <summary>
        /// 资料齐全性
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "material_complete")]
        [Document.Attributes.Common.CellMerge]
        public String material_complete
        {
            // The three fields of the first check and the three c2_ fields of the second all pass
            // length 250 and are all marked CellMerge.
            get
            {
                return getProperty<String>("material_complete");
            }
            set
            {
                setProperty("material_complete", value, 250);
            }
        }
        /// <summary>
        /// 资料齐全性问题
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "synquestion")]
        [Document.Attributes.Common.CellMerge]
        public String synquestion
        {
            get
            {
                return getProperty<String>("synquestion");
            }
            set
            {
                setProperty("synquestion", value, 250);
            }
        }
        /// <summary>
        /// 资料整改质量
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "correction_status")]
        [Document.Attributes.Common.CellMerge]
        public String correction_status
        {
            get
            {
                return getProperty<String>("correction_status");
            }
            set
            {
                setProperty("correction_status", value, 250);
            }
        }
        /// <summary>
        /// 副校材料齐全性
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "c2_material_complete")]
        [Document.Attributes.Common.CellMerge]
        public String c2_material_complete
        {
            // This mirrors material_complete for the second check. Its header key follows the same
            // c2_ prefix as the field name, so the c2_ group stays recognisable in the export.
            get
            {
                return getProperty<String>("c2_material_complete");
            }
            set
            {
                setProperty("c2_material_complete", value, 250);
            }
        }
        /// <summary>
        /// 副校材料齐全性问题
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "c2_synquestion")]
        [Document.Attributes.Common.CellMerge]
        public String c2_synquestion
        {
            get
            {
                return getProperty<String>("c2_synquestion");
            }
            set
            {
                setProperty("c2_synquestion", value, 250);
            }
        }
        /// <summary>
        /// 副校整改质量
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "c2_correction_status")]
        [Document.Attributes.Common.CellMerge]
        public String c2_correction_status
        {
            get
            {
                return getProperty<String>("c2_correction_status");
            }
            set
            {
                setProperty("c2_correction_status", value, 250);
            }
        }
        /// <summary>
        /// 样管编号
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "sample_id")]
        public String sample_id
        {
            get
            {
                // From sample_id through correction, no field is marked CellMerge. Among the
                // remaining fields, only signature carries that attribute again.
                return getProperty<String>("sample_id");
            }
            set
            {
                setProperty("sample_id", value, 50);
            }
        }
        /// <summary>
        /// 检查员
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "c_Investigator")]
        public String check_sampler
        {
            get
            {
                // The header key is c_Investigator, which differs from the field name
                // check_sampler. The field check record uses the same key for its field of the
                // same name.
                return getProperty<String>("check_sampler");
            }
            set
            {
                setProperty("check_sampler", value, 50);
            }
        }
        /// <summary>
        /// 野外素描痕迹
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "track")]
        public String trackconsist
        {
            // The header key is track, shorter than the field name trackconsist. Both strings need
            // updating if either is renamed.
            get
            {
                return getProperty<String>("trackconsist");
            }
            set
            {
                setProperty("trackconsist", value, 50);
            }
        }
        /// <summary>
        /// 基岩出露
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "bedrock")]
        public String bedrock
        {
            get
            {
                return getProperty<String>("bedrock");
            }
            set
            {
                // Bedrock passes length 50 here, against 150 for the bedrock field in the field
                // check record. The same name does not share a length across the two tables.
                setProperty("bedrock", value, 50);
            }
        }
        /// <summary>
        /// 岩石蚀变
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "alteration")]
        public String alteration
        {
            get
            {
                return getProperty<String>("alteration");
            }
            set
            {
                setProperty("alteration", value, 50);
            }
        }
        /// <summary>
        /// 加工湿度
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "pconsist")]
        public String pconsist
        {
            get
            {
                // Stored as short text of length 50, like the other per-sample check results in
                // this class.
                return getProperty<String>("pconsist");
            }
            set
            {
                setProperty("pconsist", value, 50);
            }
        }
        /// <summary>
        /// 野外照片
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "photos")]
        public String photos
        {
            get
            {
                return getProperty<String>("photos");
            }
            set
            {
                // The photos field is also text of length 50. The entity stores only this string
                // and keeps no other data for photos.
                setProperty("photos", value, 50);
            }
        }
        /// <summary>
        /// 评语
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "evaluation")]
        [WelleNo.GaltaTec.Lib.Utility.AllowEmpty]
        public String evaluation
        {
            get
            {
                // Marked AllowEmpty, together with correction and storage_id. With
                // DataValidationEnabled on the class, these three are the only fields here that
                // carry that marker.
                return getProperty<String>("evaluation");
            }
            set
            {
                setProperty("evaluation", value, 250);
            }
        }
        /// <summary>
        /// 整改意见
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "correction")]
        [WelleNo.GaltaTec.Lib.Utility.AllowEmpty]
        public String correction
        {
            get
            {
                return getProperty<String>("correction");
            }
            set
            {
                // Correction advice passes 250, matching evaluation and the material-check fields.
                setProperty("correction", value, 250);
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "signature")]
        [Document.Attributes.Common.CellMerge]
        public String signature
        {
            get
            {
                // signature is the only field after the c2_ group that is marked CellMerge.
                return getProperty<String>("signature");
            }
            set
            {
                setProperty("signature", value, 50);
            }
        }
        /// <summary>
        /// 入库时间
        /// 对应主表PhysicalSample的入库时间
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Storage_time")]
        [Document.Attributes.Common.Ignore]
        public DateTime Storage_time
        {
            get
            {
                // Has a header key but is marked Ignore. storage_id and receive_status, the two
                // fields that follow, are marked Ignore as well.
                return getProperty<DateTime>("Storage_time");
            }
            set
            {
                setProperty("Storage_time", value);
            }
        }
        /// <summary>
        /// 归档号
        /// 对应主表PhysicalSample归档号
        /// </summary>
        [Document.Attributes.Common.Ignore]
        [WelleNo.GaltaTec.Lib.Utility.AllowEmpty]
        public String storage_id
        {
            get
            {
                return getProperty<String>("storage_id");
            }
            set
            {
                // The archive number allows an empty value and passes 255, the same as the area
                // and sheet fields.
                setProperty("storage_id", value, 255);
            }
        }
        /// <summary>
        /// 接收状态
        /// 对应主表PhysicalSample接收状态
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public int receive_status
        {
            get
            {
                // Read as an int with no length. This class defines no set of allowed values for
                // it.
                return getProperty<int>("receive_status");
            }
            set
            {
                setProperty("receive_status", value);
            }
        }
    }
}
