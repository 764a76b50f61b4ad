/*
 * Maps one row of dbo.data_transfer_summary, which is one record per data upload, onto the
 * DataExchange entity. The base class holds its eleven columns under string keys, and the entity
 * reaches them through getProperty and setProperty. On top of the columns, XhId and
 * CharRepeatProcessing are plain fields kept in the object itself. BoolRepeat converts the text
 * column RepeatProcessing between "0"/"1" and a bool. DataExchangeCheck refers back to this
 * table's id through its storage_id column.
 */
using System;
using PWMIS.DataMap.Entity;
using PWMIS.Common;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Converters;
using System.Xml.Serialization;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 数据汇交
    /// </summary>	
    [Serializable]
    [SystemLogInfo("数据汇交表")]
    public partial class DataExchange
     : EntityBase
    {
        #region 构造函数
        /// <summary>
        /// Uses the same "id" key and "dbo" schema as DataExchangeCheck, which stores this entity's
        /// id in its storage_id column.
        /// </summary>
        public DataExchange()
        {
            this.TableName = "data_transfer_summary";
            this.Schema = "dbo";
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            this.PrimaryKeys.Add("id");
        }
        #endregion

        protected override void SetFieldNames()
        {
            // Eleven keys. RepeatProcessing, TaskDescription and DataLocation use mixed case,
            // while the rest are lowercase with underscores. Each string is repeated exactly in
            // its accessor.
            this.PropertyNames = new string[] { "id", "workarea_name", "upload_user", "process_team", "sample_quantity", "upload_time", "receive_status", "receive_time", "RepeatProcessing", "TaskDescription","DataLocation" };
        }

        protected override string[] SetFieldDescriptions()
        {
            // Labels are matched to keys by position. The seventh gives the receive_status codes
            // (1 confirmed, 0 pending), and the ninth gives the RepeatProcessing codes (0
            // overwrite, 1 skip).
            return new string[] { "主键id", "工区名称", "上传人", "样品加工组", "样品数量", "上传时间", "接收状态 1-已确认 0-待确认", "确认时间", "重复处理，0代表覆盖，1代表跳过", "任务描述", "数据位置" };
        }


        #region 公共属性
        /// <summary>
        /// 主键id (对应的内部属性为：id )，字符串,255Char，主键，非空。
        /// </summary>
        public string id
        {
            get
            {
                return this.getProperty<string>("id");
            }
            set
            {
                this.setProperty("id", value, 255);
            }
        }

        /// <summary>
        /// 工区名称 (对应的内部属性为：workarea_name )，字符串,255Char，非空。
        /// </summary>
        public string workarea_name
        {
            get
            {
                return this.getProperty<string>("workarea_name");
            }
            set
            {
                this.setProperty("workarea_name", value, 255);
            }
        }

        /// <summary>
        /// 上传人 (对应的内部属性为：upload_user )，字符串,255Char，非空。
        /// </summary>
        public string upload_user
        {
            get
            {
                return this.getProperty<string>("upload_user");
            }
            set
            {
                this.setProperty("upload_user", value, 255);
            }
        }

        /// <summary>
        /// 样品加工组 (对应的内部属性为：process_team )，字符串,255Char，非空。
        /// </summary>
        public string process_team
        {
            get
            {
                return this.getProperty<string>("process_team");
            }
            set
            {
                this.setProperty("process_team", value, 255);
            }
        }
        /// <summary>
        /// 样品数量 (对应的内部属性为：sample_quantity )，字符串,255Char，非空。
        /// </summary>
        public string sample_quantity
        {
            get
            {
                // sample_quantity is stored as a string of up to 255 characters, not a number, so
                // any arithmetic on it needs parsing first.
                return this.getProperty<string>("sample_quantity");
            }
            set
            {
                this.setProperty("sample_quantity", value, 255);
            }
        }

        /// <summary>
        /// 上传时间 (对应的内部属性为：upload_time )，日期时间或时间戳，非空。
        /// </summary>
        public DateTime upload_time
        {
            get
            {
                return this.getProperty<DateTime>("upload_time");
            }
            set
            {
                this.setProperty("upload_time", value);
            }
        }

        /// <summary>
        /// 接收状态 1-已确认 0-待确认 (对应的内部属性为：receive_status )，整数(32位)，非空。
        /// </summary>
        public int receive_status
        {
            get
            {
                // Per its description, 1 means confirmed and 0 means pending. The confirmation
                // moment is kept separately in receive_time.
                return this.getProperty<int>("receive_status");
            }
            set
            {
                this.setProperty("receive_status", value);
            }
        }

        /// <summary>
        /// 确认时间 (对应的内部属性为：receive_time )，日期时间或时间戳，非空。
        /// </summary>
        public DateTime receive_time
        {
            get
            {
                return this.getProperty<DateTime>("receive_time");
            }
            set
            {
                this.setProperty("receive_time", value);
            }
        }

        /// <summary>
        /// 重复处理，0代表覆盖，1代表跳过 (对应的内部属性为：RepeatProcessing )，字符串,255Char，非空。
        /// </summary>
        public string RepeatProcessing
        {
            get
            {
                return this.getProperty<string>("RepeatProcessing");
            }
            set
            {
                this.setProperty("RepeatProcessing", value, 255);
            }
        }

        /// <summary>
        /// 任务描述 (对应的内部属性为：TaskDescription )，字符串,255Char，非空。
        /// </summary>
        public string TaskDescription
        {
            get
            {
                return this.getProperty<string>("TaskDescription");
            }
            set
            {
                this.setProperty("TaskDescription", value, 255);
            }
        }

        /// <summary>
        /// 数据位置 (对应的内部属性为：DataLocation )，字符串,255Char，非空。
        /// </summary>
        public string DataLocation
        {
            get
            {
                return this.getProperty<string>("DataLocation");
            }
            set
            {
                this.setProperty("DataLocation", value, 255);
            }
        }
        #endregion

        #region 额外属性
        /// <summary>
        /// These two fields are not listed in PropertyNames. Their values are held only by this
        /// object and are not among the mapped columns.
        /// </summary>
        private int xhId;
        private String charRepeatProcessing;


        public int XhId
        {
            get { return xhId; }
            set { xhId = value; }
        }

        /// <summary>
        /// Nothing in this class updates CharRepeatProcessing when RepeatProcessing or BoolRepeat
        /// changes, so it has to be set by the caller.
        /// </summary>
        public string CharRepeatProcessing
        {
            get { return charRepeatProcessing; }
            set { charRepeatProcessing = value; }
        }

        /// <summary>
        /// Only the exact string "0" reads as false, meaning overwrite. "1", null, empty or any
        /// other text reads as true, meaning skip. The setter writes "1" for true and "0" for
        /// false, so a value set here round-trips. A null RepeatProcessing, however, reads as true.
        /// </summary>
        public bool BoolRepeat
        {
            get
            {
                if (RepeatProcessing == "0")// 0代表覆盖
                {
                    return false;
                }
                else
                {
                    return true; // 跳过
                }
            }
            set
            {
                if (value) //true显示为跳过
                {
                    this.RepeatProcessing = "1";
                }
                else
                {
                    this.RepeatProcessing = "0";
                }
            }
        }
        #endregion
    }
}
