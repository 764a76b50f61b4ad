/*
 * Exports log records to an Excel file the user picks. The caller passes three collections (all
 * records, the current page and the selected rows), and three boolean flags pick which one
 * ExportCommand turns into a DataTable. That table is built from SysLoginfo's properties, read
 * from each item's Loginfo. It is then written cell by cell to a workbook and saved as .xlsx or
 * .xls according to the file extension. Both a successful export and a cancel send true under the
 * ExportLog messenger token.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Spreadsheet;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows.Input;

namespace WelleNo.Business.ViewModel
{
    public class ExportLogViewModel : ViewModelBase
    {
        private bool _exportAll;
        private bool _exportCurrentPage;
        private bool _exportSelected;
        private readonly ObservableCollection<LogInfoModel> _logInfos = new ObservableCollection<LogInfoModel>();
        private readonly ObservableCollection<LogInfoModel> _selectItems = new ObservableCollection<LogInfoModel>();
        private readonly ObservableCollection<LogInfoModel> _tempInfos = new ObservableCollection<LogInfoModel>();

        /// <summary>
        /// The passed collections replace the field initializers and are kept by reference, so
        /// later changes by the caller show up in the export; the current page is the default
        /// choice.
        /// </summary>
        public ExportLogViewModel(ObservableCollection<LogInfoModel> logInfos, ObservableCollection<LogInfoModel> tempInfos, ObservableCollection<LogInfoModel> selectItems)
        {
            _logInfos = logInfos;
            _tempInfos = tempInfos;
            _selectItems = selectItems;
            ExportCurrentPage = true;
            ExportAll = false;
            ExportSelected = false;
        }

        public bool ExportSelected
        {
            get => _exportSelected;
            set
            {
                _exportSelected = value;
                RaisePropertiesChanged(nameof(ExportSelected));
            }
        }

        public bool ExportCurrentPage
        {
            get => _exportCurrentPage;
            set
            {
                _exportCurrentPage = value;
                RaisePropertiesChanged(nameof(ExportCurrentPage));
            }
        }

        public bool ExportAll
        {
            get => _exportAll;
            set
            {
                _exportAll = value;
                RaisePropertiesChanged(nameof(ExportAll));
            }
        }

        public ICommand ExportCommand => new DelegateCommand(() =>
        {
            var dr = false;
            DataTable dt = null;
            var service = new SaveFileDialogService
            {
                Title = @"导出日志文件：",
                Filter = @"Excel文件(*.xlsx)|*.xlsx|Excel文件(*.xls)|*.xls"
            };
            // The three checks run in order, so when more than one flag is true the later one
            // wins: all over current page over selected.
            if (ExportSelected)
            {
                dt = obeCollectionToDt(_selectItems);
            }

            if (ExportCurrentPage)
            {
                dt = obeCollectionToDt(_tempInfos);
            }

            if (ExportAll)
            {
                dt = obeCollectionToDt(_logInfos);
            }

            // An empty table shows a message and no save dialog appears; otherwise cancelling the
            // dialog ends the command quietly.
            if (dt.Rows.Count == 0)
            {
                MessageService.ShowMessage(@"未选择待导出的数据！");
            }
            else
            {
                var b = service.ShowDialog();
                if (!b) { return; };
                var strFileName = service.GetFullFileName();
                dr = DatatableToExcel(strFileName, dt);
                if (dr)
                {
                    MessageService.ShowMessage(@"导出成功！");
                    Messenger.Default.Send(true, "ExportLog");
                }
                else
                {
                    MessageService.ShowMessage(@"导出失败！");
                }
            }
        });

        public ICommand CancelCommand => new DelegateCommand(() =>
        {
            Messenger.Default.Send(true, "ExportLog");
        }
        );

        /// <summary>
        /// Creates one column per SysLoginfo property, unwrapping Nullable types because DataTable
        /// columns take the underlying type, then drops six columns by name.
        /// </summary>
        private DataTable obeCollectionToDt(ObservableCollection<LogInfoModel> data)
        {
            var props =
                TypeDescriptor.GetProperties(typeof(SysLoginfo));
            var table = new DataTable();
            foreach (PropertyDescriptor prop in props)
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            // Columns.Remove by name throws if the column is absent, so these names must stay in
            // step with SysLoginfo's properties.
            table.Columns.Remove("id");
            table.Columns.Remove("userid");
            table.Columns.Remove("sortvalue");
            table.Columns.Remove("primarykeys");
            table.Columns.Remove("propertynames");
            table.Columns.Remove("propertyvalues");
            foreach (var item in data)
            {
                var row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                {
                    // Removed columns are skipped here, and null property values are stored as
                    // DBNull.
                    if (row.Table.Columns.Contains(prop.Name))
                    {
                        row[prop.Name] = prop.GetValue(item.Loginfo) ?? DBNull.Value;
                    }
                }
                table.Rows.Add(row);
            }
            // Renaming happens after the rows are filled, because the rows above were matched by
            // property name; the new names become the Excel header row.
            table.Columns["username"].ColumnName = @"用户名称";
            table.Columns["ip"].ColumnName = @"用户IP";
            table.Columns["operationdate"].ColumnName = @"操作时间";
            table.Columns["operationtype"].ColumnName = @"操作类型";
            table.Columns["operationinfo"].ColumnName = @"详细信息";
            table.Columns["systemname"].ColumnName = @"系统名称";
            return table;
        }

        /// <summary>
        /// Row 0 holds the column names, and data row r goes to sheet row r+1. Every value is
        /// written as its ToString text, so DBNull becomes an empty string and dates follow the
        /// current culture's format.
        /// </summary>
        private bool DatatableToExcel(string path, DataTable dt)
        {
            try
            {
                var workbook = new Workbook();
                var worksheet = workbook.Worksheets[0];
                for (var i = 0; i < dt.Columns.Count; i++)
                    worksheet.Cells[0, i].Value = dt.Columns[i].ColumnName;

                //为单元格赋值
                for (var r = 0; r < dt.Rows.Count; r++)
                {
                    for (var c = 0; c < dt.Columns.Count; c++)
                        worksheet.Cells[r + 1, c].Value = dt.Rows[r][c].ToString();
                }
                // The .xlsx test must come first because .xlsx also contains .xls. For example,
                // report.xlsx matches here at index 6, while report.xls falls through to the next
                // check. Requiring an index above 0 means a path that starts with the extension is
                // rejected.
                if (path.IndexOf(".xlsx", StringComparison.Ordinal) > 0)//2007版本
                {
                    workbook.SaveDocument(path, DocumentFormat.Xlsx);
                    return true;
                }
                else if (path.IndexOf(".xls", StringComparison.Ordinal) > 0) //2003版本
                {
                    workbook.SaveDocument(path, DocumentFormat.Xls);
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                // Any failure while building or saving the workbook is logged and returned as
                // false, which ExportCommand reports as a failed export.
                LogHelper.Debug(@"DatatableToExcel报错：", ex);
                return false;
            }
        }
    }
}
