/*
 * Maps one row of Sample_Processing, a register of first-stage sample processing, onto a PWMIS
 * entity. The constructor sets the table name and the primary key ID. SetFieldNames lists twelve
 * columns, and each mapped property reads and writes through getProperty and setProperty by one of
 * those names. Unlike the check records, this class has no validation attribute. Only the two
 * sheet fields pass a length.
 */
using System;

using PWMIS.Common;
using PWMIS.DataProvider.Data;
using PWMIS.DataProvider;
using PWMIS.DataMap.Entity;
using PWMIS.DataMap;

using WelleNo.Document;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [Aop.SystemLogInfo("样品初步加工登记表")]
    public class SampleProcessing : EntityBase
    {
        public SampleProcessing()
        {
            this.TableName = "Sample_Processing";
            this.Schema = "";
            this.EntityMap = EntityMapType.Table;
            // The key column is ID in capitals, which matches the first name in SetFieldNames and
            // the string used by the ID property.
            PrimaryKeys.Add("ID");
        }

        protected override void SetFieldNames()
        {
            this.PropertyNames = new string[] {"ID","sample_id","workarea","quadrangle_name","quadrangle_id","orig_weight","Sample_weight","processor","acceptor","Process_date","Remark","storage_time"};
        }

        /// <summary>
        /// 编号
        /// </summary>
        public int LdNo
        {
            // LdNo is an auto-property outside the column list, so it is not stored among the
            // entity's field values.
            get;set;
        }

        /// <summary>
        /// ID(分子式：序列checkno×1000+分子加工领取登记表中的序列number)
        /// </summary>
        public string ID
        {
            // ID is typed as string and set without a length. Nothing in this class builds the
            // value from checkno and number; a caller has to assign the finished key.
            get
            {
                return getProperty<string>("ID");
            }
            set
            {
                setProperty("ID", value);
            }
        }
        /// <summary>
        /// 样管编号
        /// </summary>
        public string SampleId
        {
            get
            {
                // The property named SampleId reads the column sample_id. The string literal, not
                // the property name, decides which column is used.
                return getProperty<string>("sample_id");
            }
            set
            {
                setProperty("sample_id", value);
            }
        }
        /// <summary>
        /// 工作区
        /// </summary>
        public string workarea
        {
            get
            {
                return getProperty<string>("workarea");
            }
            set
            {
                setProperty("workarea", value);
            }
        }
        /// <summary>
        /// 图幅名
        /// </summary>
        public string quadrangle_name
        {
            get
            {
                return getProperty<string>("quadrangle_name");
            }
            set
            {
                // Only quadrangle_name and quadrangle_id pass a length, 50. All other columns here
                // are set without one.
                setProperty("quadrangle_name", value, 50);
            }
        }
        /// <summary>
        /// 图幅代码
        /// </summary>
        public string quadrangle_id
        {
            get
            {
                return getProperty<string>("quadrangle_id");
            }
            set
            {
                setProperty("quadrangle_id", value, 50);
            }
        }
        /// <summary>
        /// 初步加工前的样品重量
        /// </summary>
        public double orig_weight
        {
            get
            {
                // Both weights are doubles, and this class does not relate orig_weight to
                // Sample_weight.
                return getProperty<double>("orig_weight");
            }
            set
            {
                setProperty("orig_weight", value);
            }
        }
        /// <summary>
        /// 初步加工后的样品重量
        /// </summary>
        public double Sample_weight
        {
            get
            {
                return getProperty<double>("Sample_weight");
            }
            set
            {
                setProperty("Sample_weight", value);
            }
        }
        /// <summary>
        /// 初步加工人
        /// </summary>
        public object processor
        {
            get
            {
                // Typed object, as are acceptor and Remark, so any value can be stored. Callers
                // must cast the value when they read it.
                return getProperty<object>("processor");
            }
            set
            {
                setProperty("processor", value);
            }
        }
        /// <summary>
        /// 接收人
        /// </summary>
        public object acceptor
        {
            get
            {
                return getProperty<object>("acceptor");
            }
            set
            {
                setProperty("acceptor", value);
            }
        }
        /// <summary>
        /// 初步加工日期
        /// </summary>
        public DateTime Process_date
        {
            get
            {
                return getProperty<DateTime>("Process_date");
            }
            set
            {
                setProperty("Process_date", value);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public object Remark
        {
            get
            {
                return getProperty<object>("Remark");
            }
            set
            {
                setProperty("Remark", value);
            }
        }

        /// <summary>
        /// 实验室入库时间(用于判断当前数据是否已经入库，入库表完成，当前表申请记录时间不为空)
        /// </summary>
        [Document.Attributes.Common.Ignore]
        public DateTime storage_time
        {
            get
            {
                // Marked Ignore, so it is left out of document output. As a DateTime value type it
                // cannot hold null.
                return getProperty<DateTime>("storage_time");
            }
            set
            {
                
                setProperty("storage_time", value);
            }
        }
    }

}
