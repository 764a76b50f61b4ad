/*
 * Maps rows of the ItemInfo table, which holds project information, onto PWMIS entity objects. It
 * stores the project id and name, work area, map sheet, company and affiliation, method, work
 * means, sampling media, a folder and a database name. Each property reads and writes its column
 * through a key string that must appear in PropertyNames. Several property names differ from their
 * column keys, so renaming a property does not rename its column.
 */
using PWMIS.DataMap.Entity;
using System;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("项目信息表")]
    public class ItemInfo : EntityBase
    {
        public ItemInfo()
        {
            // Key column "item_id" backs the ItemId property.
            this.TableName = "ItemInfo";
			this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.RowMap;
            PrimaryKeys.Add("item_id");
			
        }
		protected override void SetFieldNames()
        {
            // Thirteen columns. "Affiliation" keeps a capital A, and "auxiliarysampling_medium"
            // has no underscore between its first two words.
            this.PropertyNames = new string[]{"item_id","item_name","workarea_name","quadrangle_name","quadrangle_id","company","Affiliation","method","workmeans","mainsample_medium","auxiliarysampling_medium","folder","dbname"};
        }
        #region 属性
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string ItemId
        {
            get { return this.getProperty<string>("item_id"); }
            // Project id is stored with a length of 150.
            set { this.setProperty("item_id", value, 150);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Itemname
        {
            get { return this.getProperty<string>("item_name"); }
            // Property Itemname maps to the column "item_name".
            set { this.setProperty("item_name", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Workarea_name
        {
            get { return this.getProperty<string>("workarea_name"); }
            // Work area, map sheet name and number, company and affiliation all pass 255 as their
            // length.
            set { this.setProperty("workarea_name", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Quadrangle_name
        {
            get { return this.getProperty<string>("quadrangle_name"); }
            set { this.setProperty("quadrangle_name", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Quadrangle_id
        {
            get { return this.getProperty<string>("quadrangle_id"); }
            set { this.setProperty("quadrangle_id", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Company
        {
            get { return this.getProperty<string>("company"); }
            set { this.setProperty("company", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Affiliation
        {
            get { return this.getProperty<string>("Affiliation"); }
            // The key "Affiliation" is capitalised here and in PropertyNames. The UserInfo entity
            // uses a lower-case "affiliation" column instead.
            set { this.setProperty("Affiliation", value, 255);}
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Method
        {
            get { return this.getProperty<string>("method"); }
            // Method and work means are free text of length 255.
            set { this.setProperty("method", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Workmeans
        {
            get { return this.getProperty<string>("workmeans"); }
            set { this.setProperty("workmeans", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Mainsample_medium
        {
            // The main and auxiliary sampling media are separate columns, each of length 255.
            get { return this.getProperty<string>("mainsample_medium"); }
            set { this.setProperty("mainsample_medium", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Auxiliary_sampling_medium
        {
            get { return this.getProperty<string>("auxiliarysampling_medium"); }
            // Property Auxiliary_sampling_medium reads the column "auxiliarysampling_medium", so a
            // query on the column must use that key, not the property name.
            set { this.setProperty("auxiliarysampling_medium", value, 255);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string Folder
        {
            get { return this.getProperty<string>("folder"); }
            // Folder is stored with a length of 60.
            set { this.setProperty("folder", value, 60);}
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string DbName
        {
            get { return this.getProperty<string>("dbname"); }
            // Database name is stored with a length of 50, and it is the last column in the list.
            set { this.setProperty("dbname", value, 50);}
        }
    	#endregion
    
    	#region 扩展属性
		
		#endregion		
    }

}
