/*
 * Looks up and prints label rows from an Excel workbook. OpenFileCommand reads every sheet, keeps
 * those with columns and lists their names. SheetChanged loads one sheet into initialData, which
 * stays unfiltered, and LabelsData, which is shown, and rebuilds the field and print-field lists.
 * SearchCommand filters initialData by a substring in one field into LabelsData and highlights
 * matches on page. PrintCommand copies the grid's selected rows, cut down to the checked print
 * fields, into a DataSet shown in LabelPrintPage. page must be set before a search runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Views;
using System.Collections.ObjectModel;
using System.Data;
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.Plugin.Extension;
namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 重置标签信息
    /// </summary>
    [RaisePropertyChanged]
    public class LabelInfoViewModel : ViewModelBase
    {
        #region Command
        public DelegateCommand OpenFileCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    using (OpenFileDialog dialog = new OpenFileDialog())
                    {
                        dialog.Title = Localization.GetString("SelectFiletStr");
                        dialog.Filter = "(*.xls;*.xlsx)|*.xls;*.xlsx";
                        dialog.Multiselect = false;  //设置此对话框是否允许选择多文件（允许True 不允许False）
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            FilePath = dialog.FileName;
                            // Waits on the read with Result, so the dialog handler holds the
                            // calling thread until the whole workbook is read.
                            var tables =  Document.SetTemplate(FilePath).Build().ReadAsync().Result;
                            SheetsSource.Clear();
                            if (tables != null)
                            {
                                // Sheets with no columns are skipped. If every sheet is empty,
                                // no sheet is selected and the shown data is cleared.
                                dataTables = tables.Where(w=>w.Columns.Count!=0);
                                dataTables.ForEach(t =>
                                {
                                    SheetsSource.Add(t.TableName);
                                });
                                SelectedSheet = SheetsSource.FirstOrDefault();
                                SheetChanged(dataTables.FirstOrDefault());
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Loads one sheet for display and searching, or resets everything when the sheet is
        /// missing or has no columns.
        /// </summary>
        void SheetChanged(DataTable table)
        {
            // A null table is treated like a table with no columns.
            if ((table?.Columns.Count ?? 0) != 0)
            {
                // Both fields point to the same table until a search replaces LabelsData with a
                // filtered copy, leaving initialData intact for later searches.
                initialData = table;
                LabelsData = table;

                FieldsSource.Clear();
                PrintFields.Clear();
                foreach (var column in table?.Columns)
                {
                    FieldsSource.Add(column.ToString());
                    PrintFields.Add(new CheckModel { Content = column.ToString() });
                }
            }
            else
            {
                // The old tables are emptied and then replaced with fresh empty ones, so neither
                // is null afterwards.
                initialData?.Clear();
                labelsData?.Clear();

                initialData = new DataTable();
                labelsData = new DataTable();

                FieldsSource?.Clear();
                PrintFields?.Clear();
            }
        }
        public DelegateCommand Sheet_ComoBoxOnSelctionChanged => new DelegateCommand(() =>
        {
            if (SelectedSheet != null)
            {
                // Looks the sheet up by name among the sheets that have columns.
                SheetChanged(dataTables.FirstOrDefault(p => p.TableName == SelectedSheet));
            }
        });

        public DelegateCommand<GridControl> Field_ComoBoxOnSelctionChanged => new DelegateCommand<GridControl>(control =>
        {
            // Changing the search field re-runs the search with the current input.
            SearchCommand.Execute(null);
        });

        //查询对应的值
        public DelegateCommand<GridControl> SearchCommand
        {
            get
            {
                return new DelegateCommand<GridControl>(control =>
                {
                    // Runs only when both a field and an input are set. An empty input matches
                    // every row whose cell is a string, since Contains("") is true.
                    if (!string.IsNullOrEmpty(SelectedField) && InputValue != null)
                    {
                        // Cells that are not strings, such as numbers or DBNull, give null and
                        // never match.
                        var dataRows = initialData.AsEnumerable().Where(p => 
                            (p[SelectedField] as string)?.Contains(InputValue) == true
                            );

                        // With no matches, the display gets an empty table with no columns.
                        LabelsData = dataRows != null && dataRows.Any()? dataRows.CopyToDataTable() : new DataTable();

                        // Highlights cells of the searched field whose text contains the input,
                        // mirroring the row filter above.
                        var formatCondition1 = new FormatCondition()
                        {
                            Expression = $"[{SelectedField}] Like '%{InputValue}%'",
                            FieldName = SelectedField ?? "",
                            PredefinedFormatName = "LightRedFillWithDarkRedText",

                        };

                        page.TableView.FormatConditions.Clear();//每次查询都需要进行清除，避免堆栈

                        page.TableView.FormatConditions.Add(formatCondition1);
                        // Selects every shown row, so a print straight after a search covers all
                        // matches.
                        page.GridControl.SelectAll();
                    }
                });
            }
        }

        //关闭页面命令
        public DelegateCommand<Window> CloseCommand
        {
            get
            {
                return new DelegateCommand<Window>(p =>
                {
                    // Both disposes may hit the same table when no search has replaced LabelsData.
                    initialData.Dispose();
                    LabelsData.Dispose();
                    p.Close();
                });
            }
        }

        //打印
        public DelegateCommand<GridControl> PrintCommand
        {
            get
            {
                return new DelegateCommand<GridControl>(g =>
                {
                    // Names of the checked print fields, in list order.
                    var arrs = PrintFields.Where(p => p.IsChecked).
                        Select(s => s.Content).ToArray();
                    if (arrs.Length == 0)
                    {
                        MessageService.ShowError(Localization.GetString("PleaseSelectOutputFields"));
                        return;
                    }
                    if (g.SelectedItems == null || g.SelectedItems.Count == 0)
                    {
                        MessageService.ShowError(Localization.GetString("PleaseSelectDataFirsttring"));
                        return;
                    }

                    DataSet Ds = new DataSet();
                    IEnumerable<DataRowView> selectedTable = g.SelectedItems.Cast<DataRowView>();
                    // An empty copy of the shown table's schema receives the grid's selected rows.
                    using (DataTable dts = labelsData.Clone())
                    {
                        selectedTable.ForEach(p =>
                        {
                            dts.ImportRow(p.Row);
                        });

                        using (DataView dv = new DataView(dts))
                        {

                            // Keeps only the checked columns, in the order of arrs. With false as
                            // the first argument, duplicate rows are kept.
                            using (DataTable dtss = dv.ToTable(false, arrs))
                            {
                                Ds.Tables.Add(dtss);
                            }

                        }
                    }
                    LabelPrintPage labelPrint = new LabelPrintPage()
                    {
                        dataSet = Ds
                    };

                    // The print page is modal, so the command returns only after it closes.
                    labelPrint.ShowDialog();
                });
            }
        }
        #endregion
        public LabelInfoPage page { get; set; }
        //标签路径
        public virtual string FilePath { get; set; }

        //选中的sheet
        public virtual string SelectedSheet { get; set; }

        //打印字段
        public ObservableCollection<WelleNo.GaltaTec.Lib.Models.CheckModel> PrintFields { get; } = new ObservableCollection<WelleNo.GaltaTec.Lib.Models.CheckModel>();

        //选中的查询字段
        public virtual string SelectedField { get; set; }
        
        //查询值的文本框输入内容
        public virtual string InputValue { get; set; }
        //数据源
        public ObservableCollection<string> SheetsSource { get; set; } = new ObservableCollection<string>();

        public ObservableCollection<string> FieldsSource { get; set;} = new ObservableCollection<string>();
        /// <summary>
        /// Null until a sheet is loaded through SheetChanged. PrintCommand clones it directly.
        /// </summary>
        private DataTable labelsData;

        /// <summary>
        /// 验证用的数据
        /// </summary>
        private DataTable initialData = new DataTable();
        /// <summary>
        /// 显示数据源
        /// </summary>
        public virtual DataTable LabelsData
        {
            get => labelsData;
            // A null assignment becomes an empty table, so setting through the property never
            // leaves it null.
            set => labelsData = value ?? new DataTable();
        } 

        private readonly IDocumentBuilder<DataTable> Document;

        private readonly ILocalization Localization;

        /// <summary>
        /// Null until a workbook is opened, then holds the sheets that have at least one column.
        /// </summary>
        private IEnumerable<DataTable> dataTables;
        public LabelInfoViewModel(IDocumentBuilder<DataTable> document, ILocalization localization)
        {
            Document = document;
            Localization = localization;
        }
    }
}
