/*
 * Maps one row of the Check_GPS table onto a PWMIS entity and onto a fixed-layout spreadsheet for
 * a GPS check. The sheet holds a reference point, ten readings (each with longitude, latitude and
 * elevation plus an error for each), four summary rows, and the sign-off fields. Every property
 * reads and writes through the base class's getProperty and setProperty, keyed by a column-name
 * string that must match an entry SetFieldNames supplies. Attributes on each property give its
 * sheet cell, the converter that builds its header from a column key, and, for most longitude and
 * latitude values, a string-to-double formatter type. The constructor fixes table, mapping kind
 * and key before any field is used.
 */
namespace WelleNo.GaltaTec.Lib.DbModels
{
    using PWMIS.DataMap.Entity;
    using PWMIS.Common;
    using System;

    
    /// <summary>
    /// GPS(CheckGPS)实体类
    /// </summary>
    [Serializable]
    [Aop.SystemLogInfo("GPS校验表")]
	[Utility.DataValidationEnabled]
    public class CheckGPS : EntityBase
    {    
    
            
    /// <summary>
    /// Chains to the EntityBase constructor first and then sets this entity's table binding,
    /// mapping kind and key. None of these steps reads a property value, so a freshly built
    /// instance can be filled straight away through the setters below.
    /// </summary>
    public CheckGPS():base()
    {
    	// Name of the table the entity is bound to. Column names are kept separately in
    	// SetFieldNames and in each property's key string, so changing this value touches none of
    	// them.
    	this.TableName="Check_GPS";
    	this.Schema="";
    	// Marks the mapping as a table mapping through the library's EntityMapType enum.
    	EntityMap = EntityMapType.Table;
    	// The single key column added here. "id" is also the first entry of PropertyNames and the
    	// key the Id property uses, so a rename has to change all three in step.
    	this.PrimaryKeys.Add("id");
    		
    }
    
    /// <summary>
    /// Fills PropertyNames with the column names the base class knows this entity by. Each
    /// getProperty and setProperty key below is one of these strings with the same casing:
    /// "Markname" has a capital M, while "gps_device" and the rest are lower case.
    /// </summary>
    protected override void SetFieldNames()
    {
    	// The order runs: key and header fields, then ten groups of six per reading (lo, la,
    	// loerr, laerr, el, elerr), then twelve summary columns in four groups of three axes, then
    	// recorder, rechecker, viewdate, storage_time and workarea. A new column needs its name
    	// here as well as a property keyed by it.
    	PropertyNames=new string[]{"id", "gps_device", "Markname", "lm_longitude", "lm_latitude", "lm_elevation", "coord1_lo", "coord1_la", "coord1_loerr", "coord1_laerr", "coord1_el", "coord1_elerr", "coord2_lo", "coord2_la", "coord2_loerr", "coord2_laerr", "coord2_el", "coord2_elerr", "coord3_lo", "coord3_la", "coord3_loerr", "coord3_laerr", "coord3_el", "coord3_elerr", "coord4_lo", "coord4_la", "coord4_loerr", "coord4_laerr", "coord4_el", "coord4_elerr", "coord5_lo", "coord5_la", "coord5_loerr", "coord5_laerr", "coord5_el", "coord5_elerr", "coord6_lo", "coord6_la", "coord6_loerr", "coord6_laerr", "coord6_el", "coord6_elerr", "coord7_lo", "coord7_la", "coord7_loerr", "coord7_laerr", "coord7_el", "coord7_elerr", "coord8_lo", "coord8_la", "coord8_loerr", "coord8_laerr", "coord8_el", "coord8_elerr", "coord9_lo", "coord9_la", "coord9_loerr", "coord9_laerr", "coord9_el", "coord9_elerr", "coord10_lo", "coord10_la", "coord10_loerr", "coord10_laerr", "coord10_el", "coord10_elerr", "coordlo_eaverage", "coordla_eaverage", "coordel_eaverage", "coordlo_vstanderr", "coordla_vstanderr", "coordel_vstanderr", "coordlo_maxerr", "coordla_maxerr", "coordel_maxerr", "coordlo_averagerr", "coordla_averagerr", "coordel_averagerr", "recorder", "rechecker", "viewdate", "storage_time", "workarea"};
    }
    /// <summary>
    /// Overrides the base hook for field descriptions with an array built fresh on each call. Its
    /// entries sit in a flat literal beside the flat name list in SetFieldNames, so a name added
    /// there has no matching edit here unless one is made by hand.
    /// </summary>
    protected override string[] SetFieldDescriptions()
    {
    	return new string[] {"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""};
    }
    
        /// <summary>
        /// Cell B2 at the top of the sheet. The header converter gets the key "Markname", the same
        /// string used as the column key in the getter and setter.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B2")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Markname")]
        public string Markname
        {
            get
            {
                return ((string)(getProperty<string>("Markname")));
            }
            set
            {
                // Passes 50 as a third, length argument along with the string. Rechecker and
                // workarea do the same, but Recorder and GpsDevice do not.
                base.setProperty("Markname", value, 50);
            }
        }
        /// <summary>
        /// The reference point fills row 3 in alternate columns: longitude in C3, latitude in E3,
        /// elevation in G3. Longitude and latitude carry the GpsExcelStringToDoubleConverter
        /// formatter; elevation has none.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C3")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "lm_longitude")]
        public double LmLongitude
        {
            get
            {
                // The value comes back from the base class by the "lm_longitude" key. The getter
                // and setter share that key, so a value set here is what the getter returns.
                return ((double)(getProperty<double>("lm_longitude")));
            }
            set
            {
                base.setProperty("lm_longitude", value);
            }
        }
        /// <summary>
        /// Latitude of the reference point, at E3 beside longitude in C3. It carries the same
        /// formatter as longitude, and its column key is "lm_latitude".
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E3")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "lm_latitude")]
        public double LmLatitude
        {
            get
            {
                return ((double)(getProperty<double>("lm_latitude")));
            }
            set
            {
                base.setProperty("lm_latitude", value);
            }
        }
        /// <summary>
        /// Elevation of the reference point at G3. Unlike the two coordinates before it, it has no
        /// Formatter attribute, only a cell index and a header key.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("G3")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "lm_elevation")]
        public double LmElevation
        {
            get
            {
                return ((double)(getProperty<double>("lm_elevation")));
            }
            set
            {
                base.setProperty("lm_elevation", value);
            }
        }
        /// <summary>
        /// Readings 1 to 10 take rows 7 to 16, so reading N sits in row N + 6 (reading 4, for
        /// example, is in row 10). Within a row, B is longitude, C longitude error, D latitude, E
        /// latitude error, F elevation and G elevation error.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B7")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_lo")]
        public double Coord1Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord1_lo")));
            }
            set
            {
                base.setProperty("coord1_lo", value);
            }
        }
        /// <summary>
        /// Latitude goes in column D, one column to the right of the longitude error. So the sheet
        /// order lo, loerr, la, laerr differs from the declaration order here and from the order in
        /// SetFieldNames.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D7")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_la")]
        public double Coord1La
        {
            get
            {
                return ((double)(getProperty<double>("coord1_la")));
            }
            set
            {
                base.setProperty("coord1_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 1 at C7, between the longitude in B7 and the latitude in D7.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C7")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_loerr")]
        public double Coord1Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord1_loerr")));
            }
            set
            {
                base.setProperty("coord1_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error at E7. This property and the three before it each carry the
        /// string-to-double formatter; the two elevation values after them in the row do not.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E7")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_laerr")]
        public double Coord1Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord1_laerr")));
            }
            set
            {
                base.setProperty("coord1_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 1 at F7. Its header attribute is listed before its cell index, the
        /// reverse of the properties above, but it still carries one of each and no formatter.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F7")]
        public double Coord1El
        {
            get
            {
                return ((double)(getProperty<double>("coord1_el")));
            }
            set
            {
                base.setProperty("coord1_el", value);
            }
        }
        /// <summary>
        /// Elevation error closes row 7 at G7; the next reading starts again at column B one row
        /// down.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord1_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G7")]
        public double Coord1Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord1_elerr")));
            }
            set
            {
                base.setProperty("coord1_elerr", value);
            }
        }
        /// <summary>
        /// Reading 2 fills row 8 (2 + 6) with the same column pattern as row 7: B, C, D and E carry
        /// the formatter, F and G do not.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B8")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_lo")]
        public double Coord2Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord2_lo")));
            }
            set
            {
                base.setProperty("coord2_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 2 at D8, one column to the right of its longitude error in C8.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D8")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_la")]
        public double Coord2La
        {
            get
            {
                return ((double)(getProperty<double>("coord2_la")));
            }
            set
            {
                base.setProperty("coord2_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 2 at C8.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C8")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_loerr")]
        public double Coord2Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord2_loerr")));
            }
            set
            {
                base.setProperty("coord2_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 2 at E8, the last formatted cell in the row.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E8")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_laerr")]
        public double Coord2Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord2_laerr")));
            }
            set
            {
                base.setProperty("coord2_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 2 at F8, with no formatter.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F8")]
        public double Coord2El
        {
            get
            {
                return ((double)(getProperty<double>("coord2_el")));
            }
            set
            {
                base.setProperty("coord2_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 2 at G8.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord2_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G8")]
        public double Coord2Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord2_elerr")));
            }
            set
            {
                base.setProperty("coord2_elerr", value);
            }
        }
        /// <summary>
        /// Reading 3 fills row 9 (3 + 6). Its column keys follow the "coord3_" prefix pattern used
        /// for every reading, and each must match the same spelling in SetFieldNames.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B9")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_lo")]
        public double Coord3Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord3_lo")));
            }
            set
            {
                base.setProperty("coord3_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 3 at D9.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D9")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_la")]
        public double Coord3La
        {
            get
            {
                return ((double)(getProperty<double>("coord3_la")));
            }
            set
            {
                base.setProperty("coord3_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 3 at C9.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C9")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_loerr")]
        public double Coord3Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord3_loerr")));
            }
            set
            {
                base.setProperty("coord3_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 3 at E9.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E9")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_laerr")]
        public double Coord3Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord3_laerr")));
            }
            set
            {
                base.setProperty("coord3_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 3 at F9, with no formatter.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F9")]
        public double Coord3El
        {
            get
            {
                return ((double)(getProperty<double>("coord3_el")));
            }
            set
            {
                base.setProperty("coord3_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 3 at G9.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord3_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G9")]
        public double Coord3Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord3_elerr")));
            }
            set
            {
                base.setProperty("coord3_elerr", value);
            }
        }
        /// <summary>
        /// Reading 4 fills row 10 (4 + 6), columns B to G in the same lo, loerr, la, laerr, el,
        /// elerr order.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B10")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_lo")]
        public double Coord4Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord4_lo")));
            }
            set
            {
                base.setProperty("coord4_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 4 at D10.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D10")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_la")]
        public double Coord4La
        {
            get
            {
                return ((double)(getProperty<double>("coord4_la")));
            }
            set
            {
                base.setProperty("coord4_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 4 at C10.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C10")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_loerr")]
        public double Coord4Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord4_loerr")));
            }
            set
            {
                base.setProperty("coord4_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 4 at E10.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E10")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_laerr")]
        public double Coord4Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord4_laerr")));
            }
            set
            {
                base.setProperty("coord4_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 4 at F10.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F10")]
        public double Coord4El
        {
            get
            {
                return ((double)(getProperty<double>("coord4_el")));
            }
            set
            {
                base.setProperty("coord4_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 4 at G10.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord4_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G10")]
        public double Coord4Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord4_elerr")));
            }
            set
            {
                base.setProperty("coord4_elerr", value);
            }
        }
        /// <summary>
        /// Reading 5 fills row 11 (5 + 6).
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B11")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_lo")]
        public double Coord5Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord5_lo")));
            }
            set
            {
                base.setProperty("coord5_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 5 at D11.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D11")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_la")]
        public double Coord5La
        {
            get
            {
                return ((double)(getProperty<double>("coord5_la")));
            }
            set
            {
                base.setProperty("coord5_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 5 at C11.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C11")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_loerr")]
        public double Coord5Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord5_loerr")));
            }
            set
            {
                base.setProperty("coord5_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 5 at E11.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E11")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_laerr")]
        public double Coord5Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord5_laerr")));
            }
            set
            {
                base.setProperty("coord5_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 5 at F11, with no formatter.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F11")]
        public double Coord5El
        {
            get
            {
                return ((double)(getProperty<double>("coord5_el")));
            }
            set
            {
                base.setProperty("coord5_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 5 at G11.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord5_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G11")]
        public double Coord5Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord5_elerr")));
            }
            set
            {
                base.setProperty("coord5_elerr", value);
            }
        }
        /// <summary>
        /// Reading 6 fills row 12 (6 + 6).
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B12")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_lo")]
        public double Coord6Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord6_lo")));
            }
            set
            {
                base.setProperty("coord6_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 6 at D12.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D12")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_la")]
        public double Coord6La
        {
            get
            {
                return ((double)(getProperty<double>("coord6_la")));
            }
            set
            {
                base.setProperty("coord6_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 6 at C12.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C12")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_loerr")]
        public double Coord6Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord6_loerr")));
            }
            set
            {
                base.setProperty("coord6_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 6 at E12.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E12")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_laerr")]
        public double Coord6Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord6_laerr")));
            }
            set
            {
                base.setProperty("coord6_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 6 at F12.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F12")]
        public double Coord6El
        {
            get
            {
                return ((double)(getProperty<double>("coord6_el")));
            }
            set
            {
                base.setProperty("coord6_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 6 at G12.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord6_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G12")]
        public double Coord6Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord6_elerr")));
            }
            set
            {
                base.setProperty("coord6_elerr", value);
            }
        }
        /// <summary>
        /// Reading 7 fills row 13 (7 + 6).
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B13")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_lo")]
        public double Coord7Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord7_lo")));
            }
            set
            {
                base.setProperty("coord7_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 7 at D13.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D13")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_la")]
        public double Coord7La
        {
            get
            {
                return ((double)(getProperty<double>("coord7_la")));
            }
            set
            {
                base.setProperty("coord7_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 7 at C13.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C13")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_loerr")]
        public double Coord7Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord7_loerr")));
            }
            set
            {
                base.setProperty("coord7_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 7 at E13.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E13")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_laerr")]
        public double Coord7Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord7_laerr")));
            }
            set
            {
                base.setProperty("coord7_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 7 at F13.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F13")]
        public double Coord7El
        {
            get
            {
                return ((double)(getProperty<double>("coord7_el")));
            }
            set
            {
                base.setProperty("coord7_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 7 at G13.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord7_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G13")]
        public double Coord7Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord7_elerr")));
            }
            set
            {
                base.setProperty("coord7_elerr", value);
            }
        }
        /// <summary>
        /// Reading 8 fills row 14 (8 + 6).
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B14")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_lo")]
        public double Coord8Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord8_lo")));
            }
            set
            {
                base.setProperty("coord8_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 8 at D14.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D14")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_la")]
        public double Coord8La
        {
            get
            {
                return ((double)(getProperty<double>("coord8_la")));
            }
            set
            {
                base.setProperty("coord8_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 8 at C14.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C14")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_loerr")]
        public double Coord8Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord8_loerr")));
            }
            set
            {
                base.setProperty("coord8_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 8 at E14.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E14")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_laerr")]
        public double Coord8Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord8_laerr")));
            }
            set
            {
                base.setProperty("coord8_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 8 at F14.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F14")]
        public double Coord8El
        {
            get
            {
                return ((double)(getProperty<double>("coord8_el")));
            }
            set
            {
                base.setProperty("coord8_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 8 at G14.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord8_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G14")]
        public double Coord8Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord8_elerr")));
            }
            set
            {
                base.setProperty("coord8_elerr", value);
            }
        }
        /// <summary>
        /// Reading 9 fills row 15 (9 + 6).
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B15")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_lo")]
        public double Coord9Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord9_lo")));
            }
            set
            {
                base.setProperty("coord9_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 9 at D15.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D15")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_la")]
        public double Coord9La
        {
            get
            {
                return ((double)(getProperty<double>("coord9_la")));
            }
            set
            {
                base.setProperty("coord9_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 9 at C15.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C15")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_loerr")]
        public double Coord9Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord9_loerr")));
            }
            set
            {
                base.setProperty("coord9_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 9 at E15.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E15")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_laerr")]
        public double Coord9Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord9_laerr")));
            }
            set
            {
                base.setProperty("coord9_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 9 at F15.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F15")]
        public double Coord9El
        {
            get
            {
                return ((double)(getProperty<double>("coord9_el")));
            }
            set
            {
                base.setProperty("coord9_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 9 at G15.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord9_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G15")]
        public double Coord9Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord9_elerr")));
            }
            set
            {
                base.setProperty("coord9_elerr", value);
            }
        }
        /// <summary>
        /// Reading 10 fills row 16 (10 + 6), the last reading row. Row 17 has no cell index on any
        /// property, and the summary block starts at row 18.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B16")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_lo")]
        public double Coord10Lo
        {
            get
            {
                return ((double)(getProperty<double>("coord10_lo")));
            }
            set
            {
                base.setProperty("coord10_lo", value);
            }
        }
        /// <summary>
        /// Latitude of reading 10 at D16.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D16")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_la")]
        public double Coord10La
        {
            get
            {
                return ((double)(getProperty<double>("coord10_la")));
            }
            set
            {
                base.setProperty("coord10_la", value);
            }
        }
        /// <summary>
        /// Longitude error of reading 10 at C16.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("C16")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_loerr")]
        public double Coord10Loerr
        {
            get
            {
                return ((double)(getProperty<double>("coord10_loerr")));
            }
            set
            {
                base.setProperty("coord10_loerr", value);
            }
        }
        /// <summary>
        /// Latitude error of reading 10 at E16.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E16")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_laerr")]
        public double Coord10Laerr
        {
            get
            {
                return ((double)(getProperty<double>("coord10_laerr")));
            }
            set
            {
                base.setProperty("coord10_laerr", value);
            }
        }
        /// <summary>
        /// Elevation of reading 10 at F16.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_el")]
        [Document.Attributes.Excel.ExcelCellIndex("F16")]
        public double Coord10El
        {
            get
            {
                return ((double)(getProperty<double>("coord10_el")));
            }
            set
            {
                base.setProperty("coord10_el", value);
            }
        }
        /// <summary>
        /// Elevation error of reading 10 at G16, the last cell of the reading block.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coord10_elerr")]
        [Document.Attributes.Excel.ExcelCellIndex("G16")]
        public double Coord10Elerr
        {
            get
            {
                return ((double)(getProperty<double>("coord10_elerr")));
            }
            set
            {
                base.setProperty("coord10_elerr", value);
            }
        }
        /// <summary>
        /// The summary block holds one column family per row across the three axes: row 18 the
        /// *_eaverage columns, row 19 *_vstanderr, row 20 *_maxerr and row 21 *_averagerr. In each
        /// row longitude is in B, latitude in D and elevation in F, which matches the family order
        /// in SetFieldNames.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B18")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordlo_eaverage")]
        public double CoordloEaverage
        {
            get
            {
                return ((double)(getProperty<double>("coordlo_eaverage")));
            }
            set
            {
                base.setProperty("coordlo_eaverage", value);
            }
        }
        /// <summary>
        /// Latitude value of the eaverage family at D18.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D18")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordla_eaverage")]
        public double CoordlaEaverage
        {
            get
            {
                return ((double)(getProperty<double>("coordla_eaverage")));
            }
            set
            {
                base.setProperty("coordla_eaverage", value);
            }
        }
        /// <summary>
        /// Elevation value of the eaverage family at F18. Like every elevation cell, it has no
        /// formatter.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordel_eaverage")]
        [Document.Attributes.Excel.ExcelCellIndex("F18")]
        public double CoordelEaverage
        {
            get
            {
                return ((double)(getProperty<double>("coordel_eaverage")));
            }
            set
            {
                base.setProperty("coordel_eaverage", value);
            }
        }
        /// <summary>
        /// Row 19 holds the vstanderr family, starting with longitude at B19.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B19")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordlo_vstanderr")]
        public double CoordloVstanderr
        {
            get
            {
                return ((double)(getProperty<double>("coordlo_vstanderr")));
            }
            set
            {
                base.setProperty("coordlo_vstanderr", value);
            }
        }
        /// <summary>
        /// Latitude value of the vstanderr family at D19.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D19")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordla_vstanderr")]
        public double CoordlaVstanderr
        {
            get
            {
                return ((double)(getProperty<double>("coordla_vstanderr")));
            }
            set
            {
                base.setProperty("coordla_vstanderr", value);
            }
        }
        /// <summary>
        /// Elevation value of the vstanderr family at F19.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordel_vstanderr")]
        [Document.Attributes.Excel.ExcelCellIndex("F19")]
        public double CoordelVstanderr
        {
            get
            {
                return ((double)(getProperty<double>("coordel_vstanderr")));
            }
            set
            {
                base.setProperty("coordel_vstanderr", value);
            }
        }
        /// <summary>
        /// Row 20 holds the maxerr family, starting with longitude at B20.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B20")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordlo_maxerr")]
        public double CoordloMaxerr
        {
            get
            {
                return ((double)(getProperty<double>("coordlo_maxerr")));
            }
            set
            {
                base.setProperty("coordlo_maxerr", value);
            }
        }
        /// <summary>
        /// Latitude value of the maxerr family at D20.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D20")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordla_maxerr")]
        public double CoordlaMaxerr
        {
            get
            {
                return ((double)(getProperty<double>("coordla_maxerr")));
            }
            set
            {
                base.setProperty("coordla_maxerr", value);
            }
        }
        /// <summary>
        /// Elevation value of the maxerr family at F20.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordel_maxerr")]
        [Document.Attributes.Excel.ExcelCellIndex("F20")]
        public double CoordelMaxerr
        {
            get
            {
                return ((double)(getProperty<double>("coordel_maxerr")));
            }
            set
            {
                base.setProperty("coordel_maxerr", value);
            }
        }
        /// <summary>
        /// Carries two cell indexes, so one stored value is tied to both B21 and C18. Row 18 then
        /// reads B eaverage, C averagerr, D eaverage, E averagerr, F eaverage, G averagerr, the
        /// same six-column shape as a reading row.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B21")]
        [Document.Attributes.Excel.ExcelCellIndex("C18")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordlo_averagerr")]
        public double CoordloAveragerr
        {
            get
            {
                return ((double)(getProperty<double>("coordlo_averagerr")));
            }
            set
            {
                base.setProperty("coordlo_averagerr", value);
            }
        }
        /// <summary>
        /// A get-only twin with no column of its own and no setter, marked Ignore. Any write has to
        /// go through CoordloAveragerr.
        /// </summary>
        [Document.Attributes.Common.Ignore()]
        public double CoordloAveragerr1
        {
            get
            {
                // Reads through the CoordloAveragerr getter, so it always returns the stored
                // coordlo_averagerr value.
                return this.CoordloAveragerr;
            }
        }
        /// <summary>
        /// Tied to both D21 and E18; in row 18, E18 sits to the right of the latitude eaverage
        /// value in D18.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("D21")]
        [Document.Attributes.Excel.ExcelCellIndex("E18")]
        [Document.Attributes.Common.Formatter(typeof(Converters.GpsExcelStringToDoubleConverter))]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordla_averagerr")]
        public double CoordlaAveragerr
        {
            get
            {
                return ((double)(getProperty<double>("coordla_averagerr")));
            }
            set
            {
                base.setProperty("coordla_averagerr", value);
            }
        }
        /// <summary>
        /// Get-only twin of CoordlaAveragerr, marked Ignore and holding no state of its own.
        /// </summary>
        [Document.Attributes.Common.Ignore()]
        public double CoordlaAveragerr1
        {
            get
            {
                // Delegates to CoordlaAveragerr, so it changes whenever coordla_averagerr is set.
                return this.CoordlaAveragerr;
            }
        }
        /// <summary>
        /// Tied to both F21 and G18, with no formatter, like the other elevation cells.
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "coordel_averagerr")]
        [Document.Attributes.Excel.ExcelCellIndex("F21")]
        [Document.Attributes.Excel.ExcelCellIndex("G18")]
        public double CoordelAveragerr
        {
            get
            {
                return ((double)(getProperty<double>("coordel_averagerr")));
            }
            set
            {
                base.setProperty("coordel_averagerr", value);
            }
        }
        /// <summary>
        /// Get-only twin of CoordelAveragerr, marked Ignore.
        /// </summary>
        [Document.Attributes.Common.Ignore()]
        public double CoordelAveragerr1
        {
            get
            {
                // Delegates to CoordelAveragerr, so it always equals the stored coordel_averagerr
                // value.
                return this.CoordelAveragerr;
            }
        }
        /// <summary>
        /// Row 23 holds the sign-off fields: recorder in B23, rechecker in E23 and viewdate in G23.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B23")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "recorder")]
        public string Recorder
        {
            get
            {
                return ((string)(getProperty<string>("recorder")));
            }
            set
            {
                // The cast to object makes C# pick the setProperty overload that takes an object,
                // so no length argument goes with this string, unlike Rechecker and Markname.
                base.setProperty("recorder", (object)value);
            }
        }
        /// <summary>
        /// Rechecker sits at E23, in the middle of the sign-off row.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("E23")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "rechecker")]
        public string Rechecker
        {
            get
            {
                return ((string)(getProperty<string>("rechecker")));
            }
            set
            {
                // Passes 50 as a length argument, like Markname and workarea.
                base.setProperty("rechecker", value, 50);
            }
        }
        /// <summary>
        /// Date at G23, with DateTimeConverter as its formatter in place of the GPS
        /// string-to-double converter used for the coordinates.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("G23")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "viewdate")]
        [Document.Attributes.Common.Formatter(typeof(Converters.DateTimeConverter))]
        public System.DateTime Viewdate
        {
            get
            {
                // Reads the value as System.DateTime by the "viewdate" key.
                return ((System.DateTime)(getProperty<System.DateTime>("viewdate")));
            }
            set
            {
                base.setProperty("viewdate", value);
            }
        }
        /// <summary>
        /// Placed at B4 by its cell index, above the reading rows, even though it is declared near
        /// the end of the class.
        /// </summary>
        [Document.Attributes.Excel.ExcelCellIndex("B4")]
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "gps_device")]
        public string GpsDevice
        {
            get
            {
                return ((string)(getProperty<string>("gps_device")));
            }
            set
            {
                // Cast to object like Recorder, so the object overload is chosen and no length
                // argument is passed.
                base.setProperty("gps_device", (object)value);
            }
        }
        /// <summary>
        /// Marked Ignore and has no cell index. Its header converter is given "Storage_time" with a
        /// capital S, while the column key in the getter and setter is "storage_time".
        /// </summary>
        [Document.Attributes.Excel.ExcelDynamicHeader(typeof(Converters.ExcelOutputHeaderConverter), "Storage_time")]
        [Document.Attributes.Common.Ignore()]
        public System.DateTime storage_time
        {
            get
            {
                // Reads the stored "storage_time" column as a DateTime; this key matches the
                // lowercase entry in SetFieldNames.
                return ((System.DateTime)(getProperty<System.DateTime>("storage_time")));
            }
            set
            {
                base.setProperty("storage_time", value);
            }
        }
        /// <summary>
        /// The key property, marked Ignore and given no cell index or header attribute, so no
        /// header key is given for it at all.
        /// </summary>
        [Document.Attributes.Common.Ignore()]
        public string Id
        {
            get
            {
                return ((string)(getProperty<string>("id")));
            }
            set
            {
                // Writes the "id" column named as the primary key in the constructor, passing 36
                // as the length argument.
                base.setProperty("id", value, 36);
            }
        }
        /// <summary>
        /// Marked Ignore with no cell index. It stays a column of the entity through its "workarea"
        /// key and is the last entry of PropertyNames.
        /// </summary>
        [Document.Attributes.Common.Ignore()]
        public string workarea
        {
            get
            {
                return ((string)(getProperty<string>("workarea")));
            }
            set
            {
                // Passes 50 as the length argument, the same as Markname and Rechecker.
                base.setProperty("workarea", value, 50);
            }
        }
    }
}
