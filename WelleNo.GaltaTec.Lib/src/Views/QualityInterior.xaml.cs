/*
 * Hosts the interior quality window. The constructor binds the view model, gives it this window
 * through its page field and only then calls init, so init can reach the window. When the card
 * grid gets a new items source, each column takes its header from the entity property's
 * ExcelDynamicHeaderAttribute, resolved through a plugin-supplied value converter, or is hidden.
 * Grid selection changes go to the view model command, and the selected count is shown.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Utility;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// QualityInterior.xaml 的交互逻辑
    /// </summary>
    public partial class QualityInterior : DevExpress.Xpf.Core.ThemedWindow
    {
        public QualityInterior(QualityInteriorViewModel vm)
        {
            this.InitializeComponent();

            DataContext = vm;

            vm.page = this;

            vm.init();
        }

        /// <summary>
        /// 设置表头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CardGridControl_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Columns whose attribute key is in this list stay hidden even when a converter yields
            // a header.
            string[] specialKeys = { "ID", "storage_id", "receive_status" };

            if (!(CardGridControl.ItemsSource is IEnumerable<PWMIS.DataMap.Entity.EntityBase> entitys))
                return;

            // The element type comes from the generic arguments of the source's runtime type, so a
            // List<T> gives T. An array or other non-generic collection yields null and leaves the
            // columns untouched.
            Type entityType = entitys.GetType().GetGenericArguments().FirstOrDefault();

            if (entityType == null)
                return;

            IEnumerable<IValueConverter> converters = AppHost.Current.PluginProvider.Get<IEnumerable<IValueConverter>>();

            // Each column's FieldName must match a public property of the entity type, because the
            // GetProperty result is used without a null check.
            foreach (GridColumn gridColumn in CardGridControl.Columns)
            {



                //通过ExcelDynamicHeaderAttribute获取特性
                var headerattribute = entityType.GetProperty(gridColumn.FieldName).GetCustomAttribute(typeof(ExcelDynamicHeaderAttribute)) as ExcelDynamicHeaderAttribute;

                if (headerattribute != null)
                {
                    //通过转换器获取表头
                    var converter = converters.FirstOrDefault(p => p.GetType() == headerattribute.HeaderConverter);

                    // The converter is matched by exact runtime type against the attribute's
                    // HeaderConverter. If none matches, the column keeps its current header and
                    // visibility.
                    if (converter != null)
                    {
                        // A null conversion result or a special key hides the column instead.
                        if ((converter.Convert(headerattribute.Key, null, null, null)?.ToString()) != null && (!specialKeys.Contains(headerattribute.Key)))
                        {
                            gridColumn.Header = converter.Convert(headerattribute.Key, null, null, null)?.ToString();
                        }
                        else
                        {

                            gridColumn.Visible = false;
                        }
                    }
                }
                else
                {
                    // Columns whose property has no header attribute are hidden.
                    gridColumn.Visible = false;
                }
            }
        }

        private void InteriorGridControl3_SelectionChanged(object sender, MouseButtonEventArgs e)
        {
           
        }

        /// <summary>
        /// Passes the grid to the view model command, then shows how many card grid rows are
        /// selected.
        /// </summary>
        private void InteriorGridControl2_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            (DataContext as QualityInteriorViewModel).GridControlSelectionChangedCommand.Execute(sender as GridControl);
            SelectedNumText.Text = CardGridControl.SelectedItems.Count.ToString();
        }
    }
}
