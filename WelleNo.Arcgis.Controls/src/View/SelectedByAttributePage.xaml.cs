/*
 * Runs an attribute-query dialog that builds a where clause in SqlFilter by inserting a layer's
 * fields, values and operator tokens at the caret. With a PropertyTablePage attached, only that
 * page's current layer is offered. Without one, the layer list comes from the map's selected layer
 * names. Apply and Finish pass the clause to ShowFeatures, which searches the layer and replaces
 * its feature selection with the matches. It records the matching object IDs in a BitArray and,
 * when a table page is attached, selects the matching grid rows and hands the page the bit array
 * and the selection. The map then zooms to the selected features.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.Tool;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Controls;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// SelectedByAttributePage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedByAttributePage
    {
        readonly AxMapControl mapControl;
        readonly PropertyTablePage tocPage;
        /// <summary>
        /// Count of features in the chosen layer, taken by selecting every feature when a field is
        /// picked, or by ShowFeatures when it is still 0. It decides whether field values are
        /// listed automatically and sets the starting size of the ID bit array.
        /// </summary>
        private double itemcount;
        /// <summary>
        /// Passing a PropertyTablePage ties the dialog to that page's current layer and lets
        /// ShowFeatures update its grid. Passing null switches the dialog to the map's selected
        /// layers.
        /// </summary>
        public SelectedByAttributePage(AxMapControl axMapControl, PropertyTablePage propertyTablePage = null)
        {
            InitializeComponent();
            mapControl = axMapControl;
            tocPage = propertyTablePage;
        }
        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The attached page's current layer is the only list entry, so it is preselected and
            // its fields are loaded here. Otherwise the fields are loaded when a layer is chosen.
            if(tocPage!=null)
            {
                //属性表只加载当前选中的图层
                var selectLayer = (tocPage.tabgroup.SelectedItem as LayoutPanel).Caption.ToString();
                Layers.Items.Add(tocPage.currentLayername);
                Layers.SelectedIndex = 0;
                List<string> fieldsList = PropertyTablePage.GetAttributeFieldsByILayer(PropertyTablePage.GetLayersByName(mapControl, tocPage.currentLayername));
                AttributeFields.Items.Clear();
                fieldsList.ForEach(r => AttributeFields.Items.Add(r));
                AttributeFields.Text = "<选择属性字段>";
            }
            else
            {
                Layers.Items.Clear();
                (AxMapControlExtension.GetSelectedLayerNames(mapControl) as List<string>).ForEach(r => Layers.Items.Add(r));
            }
        }

        private void Layers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //选择图层之后，加载属性
            if (Layers != null)
            {
                try
                {
                    // If SelectedItem is null, for example after the list is cleared, ToString
                    // throws and the exception is logged by the catch below.
                    if(!string.IsNullOrEmpty(Layers.SelectedItem.ToString()))
                    {
                        string currentLayerName = Layers.SelectedItem.ToString();
                        List<string> aliasFieldsList = PropertyTablePage.GetAttributeFieldsByILayer(PropertyTablePage.GetLayersByName(mapControl, currentLayerName));
                        AttributeFields.Items.Clear();
                        aliasFieldsList.ForEach(r => AttributeFields.Items.Add(r));
                        AttributeFields.Text = "<选择属性字段>";
                    }
                }
                catch (Exception ee)
                {
                    LogHelper.Error("自定义查询-图层选择改变时更新属性字段时出错", ee);
                }
            }
        }

        private void AttributeFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AttributeValue.ItemsSource = null;
            AttributeValue.Items.Clear();
            if (AttributeFields.SelectedItem == null)
                return;
            string aliasName = AttributeFields.SelectedItem.ToString();
            // Field entries have the form name[...], and the text before the first "[" is the
            // field name used in the clause. For example, "AREA[Area]" gives "AREA".
            string fieldName = aliasName.Substring(0, aliasName.IndexOf("["));
            string layerName = null;
            if (tocPage != null)
                layerName = tocPage.currentLayername;
            else
                layerName = Layers.SelectedItem.ToString();
            if (layerName != null)
            {
                #region  

                ILayer pLayer = PropertyTablePage.GetLayersByName(mapControl, layerName);

                (pLayer as IFeatureSelection).SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                var selectionset = (pLayer as IFeatureSelection).SelectionSet;

                itemcount = selectionset.Count;
                // Values are listed automatically only for feature layers with at most 200
                // features. For larger layers, GetUniqueValue_Click fills the list on request.
                if (pLayer is IFeatureLayer && itemcount <= 200)
                {
                    List<string> valueList = PropertyTablePage.GetAttributeValueByFields(pLayer, fieldName);
                    AttributeValue.ItemsSource = valueList;
                    AttributeValue.Text = "<选择字段值>";
                }
                #endregion
            }

            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            if(!string.IsNullOrEmpty(AttributeFields.SelectedItem?.ToString()))
            {
                // The field name and a trailing space go in at the caret. Because
                // SqlFilter_TextChanged moves the caret to the end on every change, this is
                // usually the end of the clause.
                SqlFilter.Text = tempSql.Insert(position, fieldName + " ");
            }
        }

        private void GetUniqueValue_Click(object sender, RoutedEventArgs e)
        {
            WaitHelper.StartWaiting();
            try
            {
                // ItemsSource is cleared first because a WPF ItemsControl does not allow changes
                // to Items while ItemsSource is set, and this method adds through Items.
                AttributeValue.ItemsSource = null;
                AttributeValue.Items.Clear();
                string layerName = null;
                if (tocPage != null)
                    layerName = tocPage.currentLayername;
                else
                    layerName = Layers.SelectedItem.ToString();

                if (layerName != null)
                {
                    string fieldName = AttributeFields.SelectedItem.ToString();
                    fieldName = fieldName.Substring(0, fieldName.IndexOf("["));

                    #region  

                    ILayer pLayer = PropertyTablePage.GetLayersByName(mapControl, layerName);
                    List<string> valueList = PropertyTablePage.GetAttributeValueByFields(pLayer, fieldName);
                    // Lists the field's values without the 200-feature limit used when a field is
                    // picked. The wait indicator is closed in finally, even when lookup fails.
                    valueList.ForEach(p => AttributeValue.Items.Add(p.ToString()));
                    AttributeValue.Text = "<选择字段值>";
                }
                #endregion
            }
            catch (Exception ee)
            {
                LogHelper.Debug("按属性选择-获取唯一值：" + ee.Message + ee.StackTrace);
            }
            finally
            {
                WaitHelper.CloseWaiting();
            }
        }
        /// <summary>
        /// Appends the chosen value at the caret, unquoted if it parses as a double and quoted
        /// otherwise. For example, 12.5 is inserted as 12.5, and O'Neil becomes 'O''Neil' because
        /// embedded single quotes are doubled.
        /// </summary>
        private void AttributeValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;

            //判断字段值是否是double型，是的话不加单引号
            string selectedValue = AttributeValue.SelectedItem?.ToString();
            bool decimalable = false;
            try
            {
                Convert.ToDouble(selectedValue);
                decimalable = true;
            }
            catch (Exception ee)
            {
                LogHelper.Error("按属性查找AttributeValue_SelectionChanged读取属性值出错", ee);
                decimalable = false;
            }

            if (!string.IsNullOrEmpty(selectedValue))
            {
                if (decimalable)
                {
                    SqlFilter.Text = tempSql.Insert(position, selectedValue + "");
                }
                else
                {
                    SqlFilter.Text = tempSql.Insert(position, "'" + selectedValue.Replace("'", "''") + "'");
                }
            }
        }
        private void SqlFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            //当选择条件语句文本框发生改变时，光标始终移到末尾，为了方便观察
            var position = SqlFilter.Text.Length;
            // Keeps the caret at the end so token buttons append by default. BracketsCommand_Click
            // moves it back inside the brackets after its text change.
            SqlFilter.SelectionStart = position;
        }
        /// <summary>
        /// Same query as ApplyCommand_Click, but the dialog then closes. If no layer name is
        /// available, nothing is searched and the dialog still closes.
        /// </summary>
        private void FinishCommand_Click(object sender, RoutedEventArgs e)
        {
            WaitHelper.StartWaiting();

            string layerName = null;
            if (tocPage != null)
                layerName = tocPage.currentLayername;
            else
                layerName = Layers.SelectedItem?.ToString();
            if (layerName != null)
            {
                #region 

                IQueryFilter queryFilter = new QueryFilterClass();
                // The where clause is passed to the layer exactly as typed or composed in
                // SqlFilter. Syntax errors only show up when ShowFeatures runs the search.
                queryFilter.WhereClause = SqlFilter.Text;
                var layer = PropertyTablePage.GetLayersByName(mapControl, layerName) as IFeatureLayer;
                ShowFeatures(layer, queryFilter);
            }
            #endregion
            WaitHelper.CloseWaiting();
            Close();
        }
        private void ApplyCommand_Click(object sender, RoutedEventArgs e)
        {
            WaitHelper.StartWaiting();

            string layerName = null;
            if (tocPage != null)
                layerName = tocPage.currentLayername;
            else
                layerName = Layers.SelectedItem?.ToString();
            if (layerName != null)
            {
                #region  

                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = SqlFilter.Text;
                var layer = PropertyTablePage.GetLayersByName(mapControl, layerName) as IFeatureLayer;
                ShowFeatures(layer, queryFilter);
            }
            #endregion
            WaitHelper.CloseWaiting();
        }

        private void CancelCommand_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 显示选中的要素集
        /// </summary>
        /// <param name="featureLayer">图层</param>
        /// <param name="condition">查询条件</param>
        private void ShowFeatures(IFeatureLayer featureLayer, IQueryFilter condition)
        {
            if (featureLayer != null)
            {
                IFeatureCursor cursor = null;
                try
                {
                    // Search is called with recycling set to false, so each NextFeature returns a
                    // separate feature object that can be added to the selection. A search that
                    // throws, such as one with an invalid clause, shows an error and leaves cursor
                    // null, so the selection is left unchanged.
                    cursor = featureLayer.Search(condition, false);
                }
                catch (Exception ex)
                {
                    cursor = null;
                    MessageService.ShowError("查询出错，请检查查询语句是否合法！");
                    LogHelper.Error("按属性查找ShowFeatures根据查询语句遍历图层出错", ex);
                    
                }
                if (cursor != null)
                {
                    if (tocPage != null)
                    {
                        // The grid's selection handler is detached while rows are cleared and
                        // re-selected, so it does not run once per row change. It is reattached
                        // and called once after the new IDs are in place.
                        tocPage.dataGrid.SelectionChanged -= tocPage.DataGrid_SelectedChanged;
                        tocPage.dataGrid.SelectedItems.Clear();
                    }

                    IFields queryFields = cursor.Fields;
                    int fieldsCount = queryFields.FieldCount;
                    // Index of the first object-ID field in the cursor. It stays 0 if no field has
                    // that type.
                    int oidIndex = 0;
                    for (var i = 0; i < fieldsCount; i++)
                    {
                        if (queryFields.get_Field(i).Type == esriFieldType.esriFieldTypeOID)
                        {
                            oidIndex = i;
                            break;
                        }
                    }
                    mapControl.Refresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                    var featureSel = featureLayer as IFeatureSelection;
                    //清除选中
                    featureSel.Clear();

                    // When no field was picked, itemcount is still 0. The features are counted by
                    // selecting them all and then clearing that selection.
                    if (itemcount == 0)
                    {
                        (featureLayer as IFeatureSelection).SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                        var selectionset = (featureLayer as IFeatureSelection).SelectionSet;
                        itemcount = selectionset.Count;
                        featureSel.Clear();
                    }

                    // The bit array starts at the feature count and grows when an ID falls past
                    // its end. For example, with 100 features, ID 150 grows it to length 151
                    // before bit 150 is set.
                    BitArray bitArray = new BitArray(Convert.ToInt32(itemcount));
                    IFeature pFeature = cursor.NextFeature();
                    while (pFeature != null)
                    {
                        var oid = int.Parse(pFeature.get_Value(oidIndex).ToString());
                        if (oid >= bitArray.Length)
                            bitArray.Length = oid + 1;
                        bitArray.Set(oid, true);
                        // Each matching feature is added to the layer's selection, which was
                        // cleared above, so only the query's matches stay selected.
                        featureSel.Add(pFeature);

                        pFeature = cursor.NextFeature();
                    }
                    mapControl.Refresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

                    if (tocPage != null)
                    {
                        (tocPage.dataGrid.ItemsSource as DataTable).Rows.Cast<DataRow>().Where(p =>
                        {
                            // Rows are matched on their first column, read as an integer ID. IDs
                            // beyond the bit array's length count as not matched.
                            var id = int.Parse(p[0].ToString());
                            return id < bitArray.Length && bitArray.Get(id);
                        }
                                                                ).ToList().ForEach(p => tocPage.dataGrid.SelectedItems.Add(p));

                        // The page receives the ID bits and, below, the layer selection, and its
                        // selection handler runs once with the final row set.
                        tocPage.QueryIds = bitArray;
                        tocPage.dataGrid.Focus();
                        tocPage.dataGrid.SelectionChanged += tocPage.DataGrid_SelectedChanged;
                        tocPage.DataGrid_SelectedChanged(null, null);

                        tocPage.featureSel = featureSel;
                    }
                    // Releases the COM cursor once all features have been read.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                }

            }

           (new ZoomToSelectedFeaturesMapTool()).Execute(mapControl);
        }
        /// <summary>
        /// Operator buttons insert their keyword or symbol with a trailing space at the caret, so
        /// the next token is separated from it.
        /// </summary>
        private void AndCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position , "AND ");
        }
        private void OrCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position, "OR ");
        }
        private void LikeCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position, "LIKE ");
        }
        private void NotCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position, "NOT ");
        }
        private void IsCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            int position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position , "IS ");
        }
        private void BracketsCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            int position = SqlFilter.SelectionStart;
            // After the insert the caret is placed between the brackets, before the closing one.
            SqlFilter.Text = tempSql.Insert(position, "( )");
            position += 2;//位置变化了，所以要重新获取
            if (position > 0)
            {
                SqlFilter.SelectionStart = position;
            }
            else
            {
                SqlFilter.SelectionStart = 0;
            }
        }
        /// <summary>
        /// Comparison buttons work like the keyword buttons, inserting the operator plus a space at
        /// the current caret.
        /// </summary>
        private void BiggerCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position , "> ");
        }
        private void SmallerCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position  , "< ");
        }
        private void BiggerOrEqualCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert((position) , ">= ");
        }
        private void SmallerOrEqualCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert((position) , "<= ");
        }
        private void EqualCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position, "= ");
        }
        private void UnEqualCommand_Click(object sender, RoutedEventArgs e)
        {
            var tempSql = SqlFilter.Text;
            var position = SqlFilter.SelectionStart;
            SqlFilter.Text = tempSql.Insert(position, "<> ");
        }
    }
}
