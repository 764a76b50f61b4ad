/*
 * Maps one row of the Check_Geochegrse table to an entity for the PWMIS data-map layer, and
 * describes how its columns are laid out when exported to documents. The constructor sets the
 * table name, an empty schema, table mapping and the ID key. SetFieldNames and
 * SetFieldDescriptions give the base class parallel arrays of column names and descriptions. Every
 * mapped property reads and writes through the base class's getProperty and setProperty under a
 * nameof key, so each property name is also its column name. Class and property attributes steer
 * logging, validation and Excel output, and twelve properties carry Excel column indexes 0 to 11.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Document;
using WelleNo.GaltaTec.Lib.Aop;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.Utility;
using System;

namespace WelleNo.GaltaTec.Lib.DbModels
{
    [Serializable]
    [SystemLogInfo("自检表")]
    [DataValidationEnabled]
    public class CheckGeochegrse : EntityBase
    {
        /// <summary>
        /// Num is a plain auto-property that is absent from PropertyNames and not backed by
        /// getProperty, so it is not one of the mapped columns. Each new instance starts with Num
        /// set to 1.
        /// </summary>
        [Document.Attributes.Common.Ignore]
        [Document.Attributes.Common.CellMerge]
        public int Num { get; set; } = 1;

        public CheckGeochegrse()
        {
            this.TableName = "Check_Geochegrse";
            this.Schema = "";
            this.EntityMap = PWMIS.Common.EntityMapType.Table;
            // ID is the only primary key. This string, the "ID" entry in PropertyNames and the
            // nameof key used by the ID property must stay identical, or the key no longer matches
            // the mapped field.
            this.PrimaryKeys.Add("ID");
        }

        protected override void SetFieldNames()
        {
            // Holds 19 names in the same order as the mapped properties below, and each entry
            // equals the nameof key its property uses. Adding a column therefore means adding a
            // property, a name here and an entry in the descriptions array.
            this.PropertyNames = new string[]
            {
                "ID",
                "workareaname",
                "checkdate",
                "quadrangle_name",
                "quadrangle_id",
                "sample_id",
                "track",
                "photos",
                "rationality_sampoint",
                "Synchange_sampoint",
                "bedrock",
                "mineralization",  
                "sample_medium",               
                "Sample_composition",
                "Sample_weight",
                "selftester",
                "Storage_time",
                "storage_id",
                "receive_status"
            };
        }

        protected override string[] SetFieldDescriptions()
        {
            // Returns 19 entries, one for each name in PropertyNames, so the two arrays stay the
            // same length and keep the same order.
            return new []{
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
            };
        }

        [Document.Attributes.Common.Ignore]
        public string ID
        {
            get => getProperty<string>(nameof(ID));
            // The third argument is a length passed along with the value. String properties here
            // pass 50, 150 or 255, while the DateTime and int setters pass none.
            set => setProperty(nameof(ID), value, 50);
        }

        /// <summary>
        /// workareaname, quadrangle_name and quadrangle_id have a dynamic header but no
        /// ExcelColumnIndex, unlike the twelve indexed properties.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(workareaname))]
        public string workareaname
        {
            get => getProperty<string>(nameof(workareaname));
            set => setProperty(nameof(workareaname), value, 255);
        }

        /// <summary>
        /// checkdate is Excel column 0 and is formatted through DateTimeConverter. It is one of
        /// three members marked CellMerge, the others being Num and selftester.
        /// </summary>
        [Document.Attributes.Excel.ExcelColumnIndex(0)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(checkdate))]
        [Document.Attributes.Common.CellMerge]
        [Document.Attributes.Common.Formatter(typeof(DateTimeConverter))]
        public DateTime checkdate
        {
            get => getProperty<DateTime>(nameof(checkdate));
            set => setProperty(nameof(checkdate) ,value);
        }

        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(quadrangle_name))]
        public string quadrangle_name
        {
            get => getProperty<string>(nameof(quadrangle_name));
            set => setProperty(nameof(quadrangle_name), value,255);
        }

        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(quadrangle_id))]
        public string quadrangle_id
        {
            get => getProperty<string>(nameof(quadrangle_id));
            set => setProperty(nameof(quadrangle_id), value,255);
        }

        /// <summary>
        /// sample_id takes up to 50 characters, the same as ID and Synchange_sampoint. Most of the
        /// descriptive columns from track to Sample_weight take 150.
        /// </summary>
        [Document.Attributes.Excel.ExcelColumnIndex(1)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(sample_id))]
        public string sample_id
        {
            get => getProperty<string>(nameof(sample_id));
            set => setProperty(nameof(sample_id), value,50);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(2)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(track))]
        public string track
        {
            get => getProperty<string>(nameof(track));
            set => setProperty(nameof(track), value,150);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(3)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(photos))]
        public string photos
        {
            get => getProperty<string>(nameof(photos));
            set => setProperty(nameof(photos), value,150);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(4)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(rationality_sampoint))]
        public string rationality_sampoint
        {
            get => getProperty<string>(nameof(rationality_sampoint));
            set => setProperty(nameof(rationality_sampoint), value,150);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(5)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(Synchange_sampoint))]
        public string Synchange_sampoint
        {
            get => getProperty<string>(nameof(Synchange_sampoint));
            set => setProperty(nameof(Synchange_sampoint), value,50);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(6)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(bedrock))]
        public string bedrock
        {
            get => getProperty<string>(nameof(bedrock));
            set => setProperty(nameof(bedrock), value,150);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(7)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(mineralization))]
        public string mineralization
        {
            get => getProperty<string>(nameof(mineralization));
            set => setProperty(nameof(mineralization), value,150);
        }

        [Document.Attributes.Excel.ExcelColumnIndex(8)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(sample_medium))]
        public string sample_medium
        {
            get => getProperty<string>(nameof(sample_medium));
            set => setProperty(nameof(sample_medium), value,150);
        }


        [Document.Attributes.Excel.ExcelColumnIndex(9)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(Sample_composition))]
        public string Sample_composition
        {
            get => getProperty<string>(nameof(Sample_composition));
            set => setProperty(nameof(Sample_composition), value,150);
        }

        /// <summary>
        /// Sample_weight is typed as string with a 150-character length, so this column holds text
        /// rather than a numeric value.
        /// </summary>
        [Document.Attributes.Excel.ExcelColumnIndex(10)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(Sample_weight))]
        public string Sample_weight
        {
            get => getProperty<string>(nameof(Sample_weight));
            set => setProperty(nameof(Sample_weight), value,150);
        }

        /// <summary>
        /// selftester is the last indexed column, 11, and also carries CellMerge.
        /// </summary>
        [Document.Attributes.Excel.ExcelColumnIndex(11)]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(selftester))]
        [Document.Attributes.Common.CellMerge]
        public string selftester
        {
            get => getProperty<string>(nameof(selftester));
            set => setProperty(nameof(selftester), value,50);
        }

        /// <summary>
        /// Storage_time has a dynamic header, but like ID, storage_id and receive_status it is also
        /// marked Ignore.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), nameof(Storage_time))]
        [Document.Attributes.Common.Ignore]
        public DateTime Storage_time
        {
            get => getProperty<DateTime>(nameof(Storage_time));
            set => setProperty(nameof(Storage_time) ,value);
        }

        /// <summary>
        /// storage_id is the only property that carries AllowEmpty, which sits alongside the
        /// class-level DataValidationEnabled attribute.
        /// </summary>
        [Document.Attributes.Common.Ignore]
        [AllowEmpty]
        public string storage_id
        {
            get => getProperty<string>(nameof(storage_id));
            set => setProperty(nameof(storage_id), value,255);
        }

        [Document.Attributes.Common.Ignore]
        public int receive_status
        {
            // receive_status is the only int among the mapped columns. Like the DateTime setters,
            // its setter passes no length argument.
            get => getProperty<int>(nameof(receive_status));
            set => setProperty(nameof(receive_status) ,value);
        }
    }
}
