/*
 * Maps rows of the Deployment_Sample table, one per planned sampling point, onto PWMIS entity
 * objects. Each row carries the point's sample numbers, planned coordinates, sampling team,
 * status, dates, map sheet codes and storage and receipt state. Every property reads and writes
 * its column through a key string that must appear in the PropertyNames list. The C# property
 * names do not always match the column keys, so a change has to edit the key string, not just the
 * property name.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("工作布置点")]
    public class DeploymentSample : EntityBase
    {
        public DeploymentSample()
        {
            // The table's key is sample_id, which is also the first column and backs the Sample_id
            // property.
            this.TableName = "Deployment_Sample";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("sample_id");
			
        }
		protected override void SetFieldNames()
        {
            // Sixteen columns. WorkareaName maps to "workarea_name", and Storage_status keeps a
            // capital S in its key.
            this.PropertyNames = new string[]{"sample_id","orig_id","workarea_name","abscissa","ordinate","sample_team","sampling_status","quadrangle_id","frame_name","assign_date","sampling_date","storage_id","receive_status","Storage_status","map5_code","samp_type"};
        }
        protected override string[] SetFieldDescriptions()
        {
            // Sixteen empty descriptions, one for each column listed above.
            return new string[]{"","","","","","","","","","","","","","","",""};
        }
        #region 属性
		/// <summary>
        /// 样品编号
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Sample_id
        {
            // Reads the key column. The setter below passes 50 as its length, the same as orig_id.
            get { return this.getProperty<string>("sample_id"); }
            set { this.setProperty("sample_id", value, 50);}
        }
		/// <summary>
        /// 样品编号
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string orig_id
        {
            get { return this.getProperty<string>("orig_id"); }
            // Kept in its own column beside sample_id, so both numbers can be held for one point.
            set { this.setProperty("orig_id", value, 50);}
        }
		/// <summary>
        /// 工作布置点
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string WorkareaName
        {
            get { return this.getProperty<string>("workarea_name"); }
            set { this.setProperty("workarea_name", value, 255);}
        }
		/// <summary>
        /// 规划横坐标
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public double Abscissa
        {
            // Planned coordinates are doubles and are stored without a length argument.
            get { return this.getProperty<double>("abscissa"); }
            set { this.setProperty("abscissa", value);}
        }
		/// <summary>
        /// 规划纵坐标
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public double Ordinate
        {
            get { return this.getProperty<double>("ordinate"); }
            set { this.setProperty("ordinate", value);}
        }

        /// <summary>
        /// 采样小组
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Sample_team
        {
            // The team is held as an integer, not as a name string.
            get { return this.getProperty<int>("sample_team"); }
            set { this.setProperty("sample_team", value);}
        }

        /// <summary>
        /// 采样状态
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Sampling_status
        {
            get { return this.getProperty<string>("sampling_status"); }
            // Status text is given a length of 20, shorter than the other text columns here.
            set { this.setProperty("sampling_status", value, 20);}
        }

        /// <summary>
        /// 图幅号
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Quadrangle_id
        {
            get { return this.getProperty<string>("quadrangle_id"); }
            // The sheet, frame, map5_code and storage columns all pass 255 as their length.
            set { this.setProperty("quadrangle_id", value, 255);}
        }

        /// <summary>
        /// 框架名称
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Frame_name
        {
            get { return this.getProperty<string>("frame_name"); }
            set { this.setProperty("frame_name", value, 255);}
        }
		/// <summary>
        /// 5万图幅
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string map5_code
        {
            get { return this.getProperty<string>("map5_code"); }
            set { this.setProperty("map5_code", value, 255);}
        }
		/// <summary>
        /// 样品类型（0-本次样 1-对比样）
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string samp_type
        {
            // Type codes are stored as text, so compare them against the strings "0" and "1", not
            // integers.
            get { return this.getProperty<string>("samp_type"); }
            set { this.setProperty("samp_type", value, 255);}
        }

        /// <summary>
        /// 工作布置时间
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DateTime Assign_date
        {
            // Assignment time and actual sampling time are separate DateTime columns, set without
            // a length.
            get { return this.getProperty<DateTime>("assign_date"); }
            set { this.setProperty("assign_date", value);}
        }

        /// <summary>
        /// 实际采样时间
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DateTime Sampling_date
        {
            get { return this.getProperty<DateTime>("sampling_date"); }
            set { this.setProperty("sampling_date", value);}
        }

        /// <summary>
        /// 入库地址
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string storage_id
        {
            get { return this.getProperty<string>("storage_id"); }
            set { this.setProperty("storage_id", value, 255);}
        }

        /// <summary>
        /// 收取状态，0-未收取 1-已收取
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int receive_status
        {
            // Integer flag. The existing comment gives 0 for not received and 1 for received.
            get { return this.getProperty<int>("receive_status"); }
            set { this.setProperty("receive_status", value);}
        }

        /// <summary>
        /// 入库状态
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Storage_status
        {
            // The key "Storage_status" must keep this exact casing to match its entry in
            // PropertyNames.
            get { return this.getProperty<int>("Storage_status"); }
            set { this.setProperty("Storage_status", value);}
        }

        #endregion
    
        #region 扩展属性
		
		#endregion		
    }

}
