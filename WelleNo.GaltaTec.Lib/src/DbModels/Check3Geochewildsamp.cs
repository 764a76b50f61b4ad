/*
 * Maps one row of the Check3_Geochewildsamp table, a third-level field check of sample collection,
 * onto an entity of the PWMIS data-mapping library. The constructor sets the table name, the table
 * mapping and the primary key id. SetFieldNames lists the column names. Each mapped property reads
 * and writes its value through getProperty and setProperty of EntityBase, using one of those
 * names, so every string name must match its list entry exactly. Attributes on the properties
 * drive Excel and document output: each value's column index, its header key, date formatting,
 * which cells merge, and which fields are left out.
 */
using System;


using PWMIS.Common;
using PWMIS.DataProvider.Data;
using PWMIS.DataProvider;
using PWMIS.DataMap.Entity;
using PWMIS.DataMap;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 500.总体商定书/8-样品采集质量控制过程的考核评估/三级/3-样品采集质量控制过程的考核评估
    /// </summary>
    [Serializable]
    [Aop.SystemLogInfo("样品采集质量控制记录表（现场/三级")]
    [WelleNo.GaltaTec.Lib.Utility.DataValidationEnabled]
    public class Check3Geochewildsamp : EntityBase
    {
        /// <summary>
        /// Fixes the mapping metadata before any property is read or written. The key registered
        /// here, id, is also the first name in SetFieldNames.
        /// </summary>
        public Check3Geochewildsamp()
        {
            this.TableName = "Check3_Geochewildsamp";
            this.Schema = "";
            this.EntityMap = EntityMapType.Table;
            PrimaryKeys.Add("id");
        }

        /// <summary>
        /// These spellings are the field names that the getters and setters pass to EntityBase, so
        /// renaming one here means renaming it in its property too. Num is a plain auto-property
        /// that is absent from this list, so its value is not held among the entity's field values.
        /// </summary>
        protected override void SetFieldNames()
        {
            this.PropertyNames = new string[] {"id","workarea_name","quadrangle_name","quadrangle_id","checkdate","sample_id","check_sampler","point_error","rationality_sampoint","Synchange_sampoint","bedrock","mineralization","sample_medium","Sample_composition","Sample_weight","evaluation","correction","signature","Storage_time","storage_id","receive_status"};
        }

        /// <summary>
        /// Returns 21 empty strings, one for each of the 21 names in SetFieldNames. A column added
        /// there should get a description here at the same position so the two arrays stay aligned.
        /// </summary>
        protected override string[] SetFieldDescriptions()
        {
            return new string[] {"","","","","","","","","","","","","","","","","","","","",""};
        }

        /// <summary>
        /// 编号
        /// </summary>
        [Document.Attributes.Common.CellMerge]
        [Document.Attributes.Common.Ignore]
        public Int32 Num { get; set; }
        /// <summary>
        /// 记录ID
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public String id
        {
            // Reads the key by the listed name id. This property carries Ignore, so the key is
            // left out of the exported document.
            get
            {
                return getProperty<String>("id");
            }
            set
            {
                // The third argument, 50, is the length passed with this column's value. The other
                // text columns in this class pass 50, 150, 250 or 255, depending on the field.
                setProperty("id", value, 50);
            }
        }
        /// <summary>
        /// 工作区名称
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "workareaname")]
        public String workarea_name
        {
            // The header key handed to ExcelOutputHeaderConverter is workareaname, not the field
            // name workarea_name. Renaming the field therefore leaves the header lookup unchanged.
            // This field and quadrangle_name have no ExcelColumnIndex.
            get
            {
                return getProperty<String>("workarea_name");
            }
            set
            {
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
        [Document.Attributes.Excel.ExcelColumnIndex(2)]
        public String quadrangle_id
        {
            // Takes Excel column index 2. checkdate takes index 0, and the fields after
            // quadrangle_id count up from 3 at sample_id to 15 at signature, in the order they are
            // declared.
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
        /// 检查时间
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "checkdate")]
        [Document.Attributes.Common.CellMerge]
        [Document.Attributes.Common.Formatter(typeof(Converters.DateTimeConverter))]
        [Document.Attributes.Common.CellMergeBy]
        [Document.Attributes.Excel.ExcelColumnIndex(0)]
        public DateTime checkdate
        {
            // checkdate is the only property in this class marked CellMergeBy as well as
            // CellMerge. It is formatted through DateTimeConverter and sits in column 0. As a
            // DateTime value type it can never be null.
            get
            {
                return getProperty<DateTime>("checkdate");
            }
            set
            {
                // Written without a length argument, as are the other DateTime and int columns,
                // Storage_time and receive_status.
                setProperty("checkdate", value);
            }
        }
        /// <summary>
        /// 样管编号
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "sample_id")]
        [Document.Attributes.Excel.ExcelColumnIndex(3)]
        public String sample_id
        {
            get
            {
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
        [Document.Attributes.Excel.ExcelColumnIndex(4)]
        public String check_sampler
        {
            // The header key is c_Investigator, which differs from the field name check_sampler.
            // Both strings must be kept when either one changes.
            get
            {
                return getProperty<String>("check_sampler");
            }
            set
            {
                setProperty("check_sampler", value, 50);
            }
        }
        /// <summary>
        /// 野外采样点布设定位误差
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "point_error")]
        [Document.Attributes.Excel.ExcelColumnIndex(5)]
        public String point_error
        {
            get
            {
                return getProperty<String>("point_error");
            }
            set
            {
                // Short check results such as the positioning error pass length 50, the same as
                // sample_id and signature.
                setProperty("point_error", value, 50);
            }
        }
        /// <summary>
        /// 采样点布设合理性
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "rationality_sampoint")]
        [Document.Attributes.Excel.ExcelColumnIndex(6)]
        public String rationality_sampoint
        {
            get
            {
                return getProperty<String>("rationality_sampoint");
            }
            set
            {
                // Free-text descriptions pass 150: this field, bedrock, mineralization,
                // sample_medium, Sample_composition and Sample_weight. That is three times the 50
                // given to short codes.
                setProperty("rationality_sampoint", value, 150);
            }
        }
        /// <summary>
        /// 采样点布设改变同意书编号
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Synchange_sampoint")]
        [Document.Attributes.Excel.ExcelColumnIndex(7)]
        public String Synchange_sampoint
        {
            get
            {
                return getProperty<String>("Synchange_sampoint");
            }
            set
            {
                // Stores the number of the consent document for a changed sampling point, as a
                // short text of length 50.
                setProperty("Synchange_sampoint", value, 50);
            }
        }
        /// <summary>
        /// 采样点基岩露头描述
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "bedrock")]
        [Document.Attributes.Excel.ExcelColumnIndex(8)]
        public String bedrock
        {
            get
            {
                return getProperty<String>("bedrock");
            }
            set
            {
                setProperty("bedrock", value, 150);
            }
        }
        /// <summary>
        /// 采样点矿化蚀变现象描述
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "mineralization")]
        [Document.Attributes.Excel.ExcelColumnIndex(9)]
        public String mineralization
        {
            get
            {
                return getProperty<String>("mineralization");
            }
            set
            {
                setProperty("mineralization", value, 150);
            }
        }
        /// <summary>
        /// 采样介质成因类型描述
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "sample_medium")]
        [Document.Attributes.Excel.ExcelColumnIndex(10)]
        public String sample_medium
        {
            get
            {
                return getProperty<String>("sample_medium");
            }
            set
            {
                setProperty("sample_medium", value, 150);
            }
        }
        /// <summary>
        /// 样品组份描述
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Sample_composition")]
        [Document.Attributes.Excel.ExcelColumnIndex(11)]
        public String Sample_composition
        {
            get
            {
                return getProperty<String>("Sample_composition");
            }
            set
            {
                setProperty("Sample_composition", value, 150);
            }
        }
        /// <summary>
        /// 样品重量及数量描述
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Sample_weight")]
        [Document.Attributes.Excel.ExcelColumnIndex(12)]
        public String Sample_weight
        {
            get
            {
                return getProperty<String>("Sample_weight");
            }
            set
            {
                setProperty("Sample_weight", value, 150);
            }
        }
        /// <summary>
        /// 评语
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "evaluation")]
        [Document.Attributes.Excel.ExcelColumnIndex(13)]
        [WelleNo.GaltaTec.Lib.Utility.AllowEmpty]
        public String evaluation
        {
            // Marked AllowEmpty, together with correction and storage_id. With
            // DataValidationEnabled on the class, these three are the only fields here that carry
            // that marker.
            get
            {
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
        [Document.Attributes.Excel.ExcelColumnIndex(14)]
        [WelleNo.GaltaTec.Lib.Utility.AllowEmpty]
        public String correction
        {
            get
            {
                return getProperty<String>("correction");
            }
            set
            {
                // Comment fields such as this one and evaluation pass 250, the longest length used
                // in this class apart from the 255 of the area and sheet fields.
                setProperty("correction", value, 250);
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "signature")]
        [Document.Attributes.Excel.ExcelColumnIndex(15)]
        [Document.Attributes.Common.CellMerge]
        public String signature
        {
            // signature sits at index 15, the last column index used. Like checkdate and Num, it
            // is marked CellMerge.
            get
            {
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
            // Carries a header key but is also marked Ignore. storage_id and receive_status, which
            // follow it, are marked Ignore as well.
            get
            {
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
                // The archive number allows an empty value and passes 255, as the area and sheet
                // fields do.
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
