/*
 * Maps rows of the editrecord table onto PWMIS entity objects. Each row records one field edit:
 * the table, the row id, the field, the time, the old and new values as text, a remark and who
 * made it. Unlike the other entities, it carries no SystemLogInfo caption and does not override
 * SetFieldDescriptions. Its SetFieldNames override comes after the properties rather than before.
 */
using PWMIS.DataMap.Entity;
using System;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    public class Editrecord : EntityBase
    {
        public Editrecord()
        {
            // Lower-case table name "editrecord". Its key column "id" backs the Id property.
            this.TableName = "editrecord";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("id");
			
        }
        #region 属性
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Id
        {
            get { return this.getProperty<string>("id"); }
            // The row id and tabledataid both pass 36 as their length.
            set { this.setProperty("id", value, 36);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Tablename
        {
            get { return this.getProperty<string>("tablename"); }
            // Table and field names pass 128 as their length.
            set { this.setProperty("tablename", value, 128);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Tabledataid
        {
            get { return this.getProperty<string>("tabledataid"); }
            set { this.setProperty("tabledataid", value, 36);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Tablefield
        {
            get { return this.getProperty<string>("tablefield"); }
            set { this.setProperty("tablefield", value, 128);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DateTime Date
        {
            get { return this.getProperty<DateTime>("date"); }
            // Time of the edit, stored as a DateTime with no length.
            set { this.setProperty("date", value);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Oldvalue
        {
            get { return this.getProperty<string>("oldvalue"); }
            // Old and new values are held as strings of length 512 whatever the edited column's
            // type, so callers convert values to text before storing them.
            set { this.setProperty("oldvalue", value, 512);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Newvalue
        {
            get { return this.getProperty<string>("newvalue"); }
            set { this.setProperty("newvalue", value, 512);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Remark
        {
            get { return this.getProperty<string>("remark"); }
            set { this.setProperty("remark", value, 512);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Modifier
        {
            get { return this.getProperty<string>("modifier"); }
            // Modifier is stored with a length of 64.
            set { this.setProperty("modifier", value, 64);}
        }
    	#endregion
    
    	#region 扩展属性
		
		#endregion
		protected override void SetFieldNames()
        {
            // Nine columns, in the same order as the properties above. Each key used there must
            // appear here.
            this.PropertyNames = new string[]{"id","tablename","tabledataid","tablefield","date","oldvalue","newvalue","remark","modifier"};
        }
    }

}
