/*
 * Turns a feature class's attribute table into an ADO.NET DataTable for display. The constructor
 * builds the whole table once from a layer's feature class and keeps both. The static methods can
 * also be called directly: one returns a new, sorted table of every feature, and the other appends
 * one page of rows to a caller-owned table. Both map OID and integer fields to int, double to
 * double, date to DateTime and everything else to string, show the geometry column as a shape-type
 * label, and log and swallow any exception.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using WelleNo.Utility.Common;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;

namespace WelleNo.Arcgis.Controls.Model
{
    public class PropertyTableModel
    {
        #region 构造
        public PropertyTableModel(IFeatureLayer featureClass)
        {
            // The layer's FeatureClass is read at once, so DataSource is a snapshot taken at
            // construction. A null layer throws here, and a layer without a feature class yields
            // an empty table.
            this.Feature = featureClass;
            DataSource = GetAttributesTable(featureClass.FeatureClass);
        }
        #endregion
        #region 属性
        /// <summary>
        /// 要素类属性表数据
        /// </summary>
        public DataTable DataSource
        {
            get;
        }
        /// <summary>
        /// 要素类
        /// </summary>
        public IFeatureLayer Feature
        {
            get;
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取要素类属性表
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <returns></returns>
        public static DataTable GetAttributesTable(IFeatureClass pFeatureClass)
        {
            DataTable attributesTable = new DataTable();
            // A null feature class returns this table with no columns and no rows.
            if (pFeatureClass==null)
            {
                return attributesTable;
            }

            try
            {
                string strShapeType = string.Empty;
                // The label starts from the class's geometry type. Types other than point,
                // multipoint, polyline and polygon leave it empty, so only the M/Z suffixes can
                // appear.
                if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    strShapeType = "点";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryMultipoint)
                {
                    strShapeType = "点集";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline)
                {
                    strShapeType = "折线";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                {
                    strShapeType = "面";
                }
                IFields pFields = pFeatureClass.Fields;
                int fieldCount = pFields.FieldCount;
                //添加表头
                string strSearchFiled = null;
                // Columns are named by alias in field order, so row cells can later be addressed
                // by the field index j. Two fields with the same alias make Columns.Add throw, and
                // the catch then returns the table with only the columns added so far.
                for (int i = 0; i < fieldCount; i++)
                {
                    if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeOID ||
                        pFields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger ||
                        pFields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
                    {
                        if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeOID)
                        {
                            // The OID field's alias is kept as the sort key for the finished
                            // table.
                            strSearchFiled = pFields.get_Field(i).AliasName;
                        }
                        attributesTable.Columns.Add(pFields.get_Field(i).AliasName, typeof(int));
                    }
                    else if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble)
                    {
                        attributesTable.Columns.Add(pFields.get_Field(i).AliasName, typeof(double));
                    }
                    else if (pFields.get_Field(i).Type ==esriFieldType.esriFieldTypeDate)
                    {
                        attributesTable.Columns.Add(pFields.get_Field(i).AliasName, typeof(DateTime));
                    }
                    else 
                    {
                        // Geometry, text and every other remaining field type become string
                        // columns; the geometry column later holds the shape label.
                        attributesTable.Columns.Add(pFields.get_Field(i).AliasName, typeof(string));
                    }
                }

                //查询要素对象
                IFeatureCursor pFeatureCursor = pFeatureClass.Search(null, true);

                IFeature pFeature = pFeatureCursor.NextFeature();
                if (pFeature == null)
                {
                    // A class with no features returns the columns with no rows, unsorted.
                    return attributesTable;
                }

                // The M and Z flags are read from the first feature's shape only and then applied
                // to every row. A null shape or a non-aware geometry adds no flag.
                IMAware pMAware = pFeature.Shape as IMAware;
                IZAware pZAware = pFeature.Shape as IZAware;
           
                if (pMAware != null && pMAware.MAware)
                {
                    strShapeType = strShapeType + " M";
                }
                if (pZAware != null && pZAware.ZAware)
                {
                    strShapeType = strShapeType + "Z";
                }

                // BeginLoadData suspends notifications and constraint checks while rows are added,
                // and EndLoadData below turns them back on.
                attributesTable.BeginLoadData();

                while (pFeature != null)
                {

                    DataRow pRow = attributesTable.NewRow();

                    for (int j = 0; j < fieldCount; j++)
                    {
                        // Values are read by position and converted through their string form. An
                        // empty string, which is also what DBNull gives, leaves the cell unset.
                        // For a polyline class whose first shape is Z-aware but not M-aware, the
                        // geometry cell reads "折线Z"; with both flags it reads "折线 MZ".
                        string strVal = pFeature.get_Value(j).ToString();
                        if (!string.IsNullOrEmpty(strVal))
                        {
                            if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeGeometry)
                            {
                                pRow[j] = strShapeType;
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeOID ||
                                pFields.get_Field(j).Type == esriFieldType.esriFieldTypeInteger ||
                                pFields.get_Field(j).Type == esriFieldType.esriFieldTypeSmallInteger)
                            {
                                // A value that fails to parse ends the load through the catch; the
                                // table returned then holds the rows added so far, unsorted.
                                pRow[j] = int.Parse(strVal);
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeDouble)
                            {
                                pRow[j] = double.Parse(strVal);
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeDate)
                            {
                                pRow[j] = DateTime.Parse(strVal);
                            }
                            else
                            {
                                pRow[j] = strVal;
                            }
                        }

                    }

                    attributesTable.Rows.Add(pRow);
                    pFeature = pFeatureCursor.NextFeature();
                }

                attributesTable.EndLoadData();
                // The view sorted ascending by the OID alias is copied with ToTable, and the new
                // table replaces the loaded one, so the caller receives rows in OID order.
                attributesTable.DefaultView.Sort = strSearchFiled + " asc";
                attributesTable = attributesTable.DefaultView.ToTable();
                // Releases the COM cursor immediately rather than leaving it to garbage
                // collection.
                Marshal.ReleaseComObject(pFeatureCursor);
            }
            catch (Exception e)
            {
                LogHelper.Error("获取要素属性表时报错",e);
            }

            return attributesTable;
           

        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="pFeatureClass">数据源</param>
        /// <param name="dataTable">dataTable</param>
        /// <param name="startIndex">数据记录开始索引</param>
        /// <param name="length">加载数据长度</param>
        /// <returns>数据索引</returns>
        public static int GetAttributesTable(IFeatureClass pFeatureClass, DataTable dataTable, int startIndex, int length = 500)
        {
            // Appends up to length rows, starting at feature number startIndex, to the caller's
            // table and returns how many rows were added; a length of 0 means read to the end. A
            // new cursor is opened on each call and the first startIndex features are skipped, so
            // every page is read from the start of the class. The method returns 0 for a null
            // class, an empty class or an error.
            if (pFeatureClass==null)
            {
                return 0;
            }

            try
            {
                string strShapeType = string.Empty;
                if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    strShapeType = "点";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryMultipoint)
                {
                    strShapeType = "点集";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline)
                {
                    strShapeType = "折线";
                }
                else if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                {
                    strShapeType = "面";
                }

                IFields pFields = pFeatureClass.Fields;
                int fieldCount = pFields.FieldCount;
                // Columns are added only to an empty table, named by field name with the alias as
                // caption. Cells are filled by field index, so a table passed in with columns must
                // come from this method for the same class.
                if (dataTable.Columns.Count==0)
                {
                    //添加表头
                    for (int i = 0; i < fieldCount; i++)
                    {
                        if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeOID ||
                            pFields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger ||
                            pFields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
                        {

                            var column = new DataColumn();
                            column.ColumnName = pFields.get_Field(i).Name;
                            column.Caption = pFields.get_Field(i).AliasName;
                            column.DataType = typeof(int);
                            dataTable.Columns.Add(column);
                        }
                        else if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble)
                        {
                            var column = new DataColumn();
                            column.ColumnName = pFields.get_Field(i).Name;
                            column.Caption = pFields.get_Field(i).AliasName;
                            column.DataType = typeof(double);
                            dataTable.Columns.Add(column);
                        }
                        else if (pFields.get_Field(i).Type == esriFieldType.esriFieldTypeDate)
                        {
                            var column = new DataColumn();
                           column.ColumnName = pFields.get_Field(i).Name;
                            column.Caption = pFields.get_Field(i).AliasName;
                            column.DataType = typeof(DateTime);
                            dataTable.Columns.Add(column);
                        }
                        else
                        {
                            var column = new DataColumn();
                            column.ColumnName = pFields.get_Field(i).Name;
                            column.Caption = pFields.get_Field(i).AliasName;
                            column.DataType = typeof(string);
                            dataTable.Columns.Add(column);

                        }
                    }
                }
              
                //查询要素对象
                IFeatureCursor pFeatureCursor = pFeatureClass.Search(null, true);

                IFeature pFeature = pFeatureCursor.NextFeature();
                if (pFeature == null)
                {
                    // An empty class returns 0, with the columns already added to an empty table.
                    return 0;
                }
                if (length!=0)
                {
                    // length becomes an exclusive end position: startIndex 500 with length 500
                    // gives 1000.
                    length += startIndex;
                }
                IMAware pMAware = pFeature.Shape as IMAware;
                IZAware pZAware = pFeature.Shape as IZAware;

                if (pMAware != null && pMAware.MAware)
                {
                    strShapeType = strShapeType + " M";
                }
                if (pZAware != null && pZAware.ZAware)
                {
                    strShapeType = strShapeType + "Z";
                }

                // count numbers every feature read, skipped ones included. With startIndex 500 and
                // length 500, features 0 to 499 are skipped and rows are added until count reaches
                // 1000, so the method returns 1000 - 500 = 500. If the class has only 700
                // features, the cursor runs out first and the method returns 200.
                int count = 0;
                dataTable.BeginLoadData();

                while (pFeature != null)
                {
                    #region 添加数据


                    if (count < startIndex)
                    {
                        count++;
                        pFeature = pFeatureCursor.NextFeature();
                        continue;
                    }


                    DataRow pRow = dataTable.NewRow();

                    for (int j = 0; j < fieldCount; j++)
                    {
                        string strVal = pFeature.get_Value(j).ToString();
                        if (!string.IsNullOrEmpty(strVal))
                        {
                            if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeGeometry)
                            {
                                pRow[j] = strShapeType;
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeOID ||
                                pFields.get_Field(j).Type == esriFieldType.esriFieldTypeInteger ||
                                pFields.get_Field(j).Type == esriFieldType.esriFieldTypeSmallInteger)
                            {
                                pRow[j] = int.Parse(strVal);
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeDouble)
                            {
                                pRow[j] = double.Parse(strVal);
                            }
                            else if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeDate)
                            {
                                pRow[j] = DateTime.Parse(strVal);
                            }
                            else
                            {
                                pRow[j] = strVal;
                            }
                        }

                    }

                    dataTable.Rows.Add(pRow);
                    #endregion
                    count++;

                    // The check comes after the increment, so the feature at position length-1 is
                    // the last row added.
                    if (length != 0 && count >= length)
                    {
                        break;
                    }
                    pFeature = pFeatureCursor.NextFeature();
                }

                dataTable.EndLoadData();
                Marshal.ReleaseComObject(pFeatureCursor);
                return count- startIndex;
            }
            catch (Exception e)
            {
                LogHelper.Error("获取要素属性表时报错",e);
            }
            return 0;
        }
        #endregion
    }
}
