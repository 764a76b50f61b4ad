/*
 * Maps one row of dbo.data_transfer_result onto an entity. Each row records, for one uploaded
 * table, the check outcome, the storage outcome and the stored row count. The base class holds the
 * values under the keys listed in SetFieldNames. SetFieldDescriptions supplies a label for each
 * key in the same order. storage_id ties each result to a record of the summary table mapped by
 * DataExchange.
 */
using System;
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    /// <summary>
    /// 数据汇交检查结果
    /// </summary>	
    [Serializable]
    [SystemLogInfo("数据汇交检查表")]
    public partial class DataExchangeCheck:EntityBase
    {
        #region 构造函数
        public DataExchangeCheck()
        {
           // The mapping names the "dbo" schema, as DataExchange does for data_transfer_summary.
           // BaseMapInfo, Check2Geochewildsamp and DeliverySample leave the schema empty.
           this.TableName= "data_transfer_result";
           this.Schema="dbo";
           this.EntityMap=PWMIS.Common.EntityMapType.Table;
           this.PrimaryKeys.Add("id");
        }
        #endregion

        protected override void SetFieldNames()
        {
            this.PropertyNames = new string[]{"id" , "upload_table_name" , "table_name" , "check_status" , "storage_status" , "storage_num" , "storage_id" } ;
        }

        protected override string[] SetFieldDescriptions()
        {
            // Seven labels for seven keys, matched by position: the fourth label belongs to
            // check_status, the fifth to storage_status, and so on. Reordering one array without
            // the other pairs labels with the wrong keys.
            return new string[]{"id" , "上传数据库表名" , "数据库表名" , "检查结果" , "入库结果 1-成功 0-失败" , "入库数量" , "入库id（汇交总表id）"};
        }

        #region 公共属性 

        /// <summary>
        /// id (对应的内部属性为：id )，字符串,255Char，主键，非空。
        /// </summary>
        public string id
        {
            get
            {
                return this.getProperty<string>("id");
            }
            set
            {
                // The id here passes 255 as its length, the same as every other string column in
                // this class.
                this.setProperty("id" , value, 255);
            }
        }

        /// <summary>
        /// 上传数据库表名 (对应的内部属性为：upload_table_name )，字符串,255Char，非空。
        /// </summary>
        public string upload_table_name
        {
            get
            {
                return this.getProperty<string>("upload_table_name");
            }
            set
            {
                this.setProperty("upload_table_name" , value, 255);
            }
        }

        /// <summary>
        /// 数据库表名 (对应的内部属性为：table_name )，字符串,255Char，非空。
        /// </summary>
        public string table_name
        {
            get
            {
                return this.getProperty<string>("table_name");
            }
            set
            {
                this.setProperty("table_name" , value, 255);
            }
        }

        /// <summary>
        /// 检查结果 (对应的内部属性为：check_status )，字符串,255Char，非空。
        /// </summary>
        public string check_status
        {
            get
            {
                return this.getProperty<string>("check_status");
            }
            set
            {
                // check_status is free text of up to 255 characters, whereas storage_status is a
                // coded int.
                this.setProperty("check_status" , value, 255);
            }
        }

        /// <summary>
        /// 入库结果 1-成功 0-失败 (对应的内部属性为：storage_status )，整数(32位)，非空。
        /// </summary>
        public int storage_status
        {
            get
            {
                // Per its description, storage_status holds 1 for success and 0 for failure.
                return this.getProperty<int>("storage_status");
            }
            set
            {
                this.setProperty("storage_status" , value);
            }
        }

        /// <summary>
        /// 入库数量 (对应的内部属性为：storage_num )，长整数(64位)，非空。
        /// </summary>
        public long storage_num
        {
            get
            {
                // storage_num is a 64-bit long. Like the int column, its setter passes no length.
                return this.getProperty<long>("storage_num");
            }
            set
            {
                this.setProperty("storage_num" , value);
            }
        }

        /// <summary>
        /// 入库id（汇交总表id） (对应的内部属性为：storage_id )，字符串,255Char，非空。
        /// </summary>
        public string storage_id
        {
            get
            {
                // Per its description, this holds the summary-table id, which is the id of a
                // data_transfer_summary row as mapped by DataExchange.
                return this.getProperty<string>("storage_id");
            }
            set
            {
                this.setProperty("storage_id" , value, 255);
            }
        }
        #endregion
    }
}
