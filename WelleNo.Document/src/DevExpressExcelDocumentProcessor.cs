/*
 * Writes data of type T to spreadsheet files with the DevExpress Workbook and reads such files
 * back into models or DataTables. WriteAsync and AppendAsync choose a path from the shape of T: a
 * sequence of DataTables or models, one DataTable, or one model placed either into a template by
 * cell address or as a single row. The row-based paths write a header row and data rows. They then
 * add an order column, summary row, title, fitting and, for models, charts, as Options keys or
 * model attributes ask, before raising DocumentProcessed and handing the workbook to SaveDocument.
 * The CellBorder property is shared state: the "CellBorder" option sets it, and a
 * CellBorderAttribute on the model type replaces it when present.
 */
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Extension;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WelleNo.Document
{
    /// <summary>
    /// Generic over the exported or imported shape: T is a model class, a DataTable, or an
    /// enumerable of either. Data, Options, TemplateFile, CultureInfo, IsIgnoreAttributeEnabled,
    /// FormatValue, ColorStringParse and CheckFolderPath belong to DocumentProcessorBase. Options
    /// carries both the string settings read below and the DocumentProcessed, DocumentSaved and
    /// ErrorOccurred callbacks.
    /// </summary>
    internal class DevExpressExcelDocumentProcessor<T> : DocumentProcessorBase<T>
        where T : class
    {
        /// <summary>
        /// May be null; each use goes through log?., so a missing logger only silences the error
        /// records.
        /// </summary>
        private ILogger<DevExpressExcelDocumentProcessor<T>> log;
        /// <summary>
        /// Not null after construction. Converters are matched by exact runtime type for
        /// FormatterAttribute and dynamic headers, and by assignability for FontColorAttribute
        /// converters; DefaultReadToModelAsync uses its own list from AppHost instead.
        /// </summary>
        private readonly IEnumerable<IValueConverter> converters;

        /// <summary>
        /// Extensions this processor claims; a path ending in .csv is written a second time after
        /// saving, see SaveDocument.
        /// </summary>
        public override IReadOnlyCollection<string> SupportedFileTypes { get; } = new List<string>
        {
            ".xlsx",
            ".xls",
            ".csv"
        };

        protected internal DevExpressExcelDocumentProcessor(ILogger<DevExpressExcelDocumentProcessor<T>> logger, IEnumerable<IValueConverter> valueConverters)
        {
            log = logger;
            // An empty array replaces a null argument so the FirstOrDefault lookups over
            // converters need no null check.
            converters = valueConverters ?? Array.Empty<IValueConverter>();
        }

        /// <summary>
        /// Checks that Data is set, prepares the target folder, turns the "CellBorder" option into
        /// the shared CellBorder, then dispatches by T: enumerable first, then DataTable, otherwise
        /// a single model. The chosen method runs its work in Task.Run, except that an empty
        /// enumerable completes at once with false.
        /// </summary>
        public override Task<bool> WriteAsync(string fileFullPath)
        {
            if (Data is null)
            {
                throw new InvalidOperationException("未填充导出的数据");
            }

            CheckFolderPath(fileFullPath);
            // The value is "R,G,B" in bytes, so "200,200,200" gives a border with those three
            // components; any other count of parts, or a null value, gives a CellBorderAttribute
            // built without arguments. A part that is not a number from 0 to 255, such as "300",
            // makes byte.Parse throw out of WriteAsync itself rather than into the returned task.
            if (Options.Options.TryGetValue("CellBorder", out string cellBorder))
            {
                var borderColor = cellBorder?.Split(',').Select(p => byte.Parse(p)).ToArray() ?? Array.Empty<byte>();
                CellBorder = borderColor.Length == 3 ? new CellBorderAttribute(borderColor[0], borderColor[1], borderColor[2]) : new CellBorderAttribute();
            }

            // An enumerable T such as List<Model> or List<DataTable> is sorted out later by its
            // first element, so both kinds share this branch.
            if (typeof(IEnumerable).IsAssignableFrom(typeof(T)))
            {
                return EnumerableOutputAsync(fileFullPath);
            }

            if (typeof(DataTable).IsAssignableFrom(typeof(T)))
            {
                return DataTableOutputAsync(fileFullPath);
            }

            return ModelOutputAsync(fileFullPath);
        }

        /// <summary>
        /// 保存文档
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="files"></param>
        private void SaveDocument(DevExpress.Spreadsheet.Workbook workbook, string files)
        {
            // files may hold several paths separated by ';', so one workbook can be written to,
            // say, "out.xlsx;out.csv"; empty segments from a trailing ';' are dropped. Paths are
            // handled in order, and an error thrown for one path leaves the later ones unsaved.
            files.Split(';')
                .Where(p => !string.IsNullOrEmpty(p))
                .ForEach(fileFullPath =>
                {
                    // One args object serves every attempt for this path, so the ReTry and Error
                    // values left by the ErrorOccurred handler are what the loop condition reads.
                    var args = new DocumentProcessEventArgs
                    {
                        CurrentState = DocumentProcessorType.Write,
                        Source = fileFullPath
                    };

                    // DocumentSaved follows a successful save, ErrorOccurred a failed one. Saving
                    // repeats while the ErrorOccurred handler sets ReTry, so a handler that always
                    // asks to retry keeps this loop running; a failure left standing is thrown.
                    do
                    {
                        try
                        {
                            workbook.SaveDocument(fileFullPath);

                            // CSV 按系统默认编码重新写入，避免 Excel 打开时乱码。
                            if (Path.GetExtension(fileFullPath).Equals(".csv", StringComparison.OrdinalIgnoreCase))
                            {
                                // The file is read back and written again; a failure in either
                                // step lands in the catch below just like a failed save.
                                var csv = File.ReadAllText(fileFullPath, Encoding.UTF8);
                                File.WriteAllText(fileFullPath, csv, Encoding.Default);
                            }

                            // Clears the error of an earlier failed attempt so that a successful
                            // retry ends the loop and is not rethrown below.
                            args.Error = null;
                            // DocumentSaved runs inside the try, so an exception from that handler
                            // is treated as a save failure and goes to ErrorOccurred.
                            Options?.DocumentSaved?.Invoke(workbook, args);
                        }
                        catch (Exception ex)
                        {
                            args.Error = ex;
                            // ReTry is reset before the handler runs, so the save repeats only
                            // when the handler asks again for this particular failure.
                            args.ReTry = false;
                            Options?.ErrorOccurred?.Invoke(workbook, args);
                        }

                    } while (args.ReTry && args.Error != null);
                    // An error is still set here only when the handler declined to retry. The
                    // exception then leaves SaveDocument and the calling output method logs it and
                    // returns false, except EnumerableModelOutputAsync, whose task faults instead.
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                });
        }

        /// <summary>
        /// Moves to the first element only to learn its type; an empty sequence returns false at
        /// once and writes no file. The first element alone decides between the DataTable and the
        /// model path, and the chosen path enumerates Data again from the start.
        /// </summary>
        private Task<bool> EnumerableOutputAsync(string fileFullPath, bool append = false)
        {
            var enumerator = ((IEnumerable)Data).GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return Task.FromResult(false);
            }

            if (enumerator.Current is DataTable)
            {
                return EnumerableDataTableOutputAsync(fileFullPath, append);
            }

            return EnumerableModelOutputAsync(fileFullPath, append);
        }

        /// <summary>
        /// Writes the i-th table to the i-th worksheet; in append mode the existing file is loaded
        /// first, so the tables continue the existing sheets by position.
        /// </summary>
        private Task<bool> EnumerableDataTableOutputAsync(string fileFullPath, bool append = false)
        {
            return Task.Run(() =>
            {
                try
                {
                    var workbook = new DevExpress.Spreadsheet.Workbook();
                    if (append)
                    {
                        workbook.LoadDocument(fileFullPath);
                    }

                    // Data's type must implement IEnumerable<DataTable>; otherwise this cast
                    // throws and the catch below logs it and returns false.
                    var tables = ((IEnumerable<DataTable>)Data).ToList();
                    for (int i = 0; i < tables.Count; i++)
                    {
                        var table = tables[i];
                        // Existing sheets are reused in order and one is added only when i reaches
                        // the current count; three tables over a workbook with one sheet use that
                        // sheet and add two.
                        if (workbook.Worksheets.Count == i)
                        {
                            workbook.Worksheets.Add();
                        }
                        var worksheet = workbook.Worksheets[i];
                        WriteDatatableToWorksheet(table, worksheet, append);
                    }

                    // Only a fresh file gets the summary row, and for tables it comes from the
                    // "ExcelTotalSummary" option alone, as there is no model type to carry an
                    // attribute.
                    if (!append)
                    {
                        SetTotalSummaryByDataTable(workbook);
                    }
                    // The title row is inserted after the summary so the summary counts rows
                    // without it; title and fitting get no type here, so only Options apply.
                    SetWorkbookTitle(workbook);
                    SetWorkbookCellFit(workbook);
                    // Handlers receive the finished workbook before it is saved and may still
                    // change it.
                    Options?.DocumentProcessed?.Invoke(workbook,
                        new DocumentProcessEventArgs
                        {
                            CurrentState = DocumentProcessorType.Write,
                            Source = fileFullPath
                        });
                    SaveDocument(workbook, fileFullPath);
                    workbook.Dispose();
                    return true;
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }

                return false;
            });
        }

        /// <summary>
        /// For each ExcelChartAttribute on the model type, adds one chart to every worksheet,
        /// plotting column XArg against each column listed in YValues. Data rows start below the
        /// header, and also below the title row when a title is configured; the last row is left
        /// out when a summary is configured. Example: title, header, 10 models and a summary give a
        /// region of 13 rows, so rowCount is 12, index is 1, the ranges run from row 3 to row 12,
        /// and series names come from row 2.
        /// </summary>
        private void SetWorkbookChart(DevExpress.Spreadsheet.Workbook workbook, Type targetObject)
        {
            var charts = targetObject.GetCustomAttributes<ExcelChartAttribute>()?.ToArray() ?? Array.Empty<ExcelChartAttribute>();
            if (charts.Length == 0)
            {
                return;
            }

            int index = 0;
            // Shifts the data rows down by one for the title row that SetWorkbookTitle, called
            // before this method, inserts when the option or the attribute is present.
            if (GetSettingFromOptions("ExcelTitle", out _) || targetObject.GetCustomAttribute<ExcelTitleAttribute>() != null)
            {
                index = 1;
            }

            foreach (var sheet in workbook.Worksheets)
            {
                int rowCount = sheet.Cells.CurrentRegion.RowCount;
                if (GetSettingFromOptions("ExcelTotalSummary", out _) || targetObject.GetCustomAttribute<TotalSummaryAttribute>() != null)
                {
                    rowCount--;
                }

                DevExpress.Spreadsheet.Charts.Chart chart = null;
                for (int i = 0; i < charts.Length; i++)
                {
                    var item = charts[i];
                    DevExpress.Spreadsheet.Cell topLeftCell = null;
                    // chart is reset for each sheet, so the first chart on a sheet starts in
                    // column A on the row just below the data region. Each later chart is anchored
                    // in column A at the row number made of the digits after the fifth character
                    // of the first space-separated token of the previous chart's BottomRightCell
                    // text, so charts stack downward.
                    if (chart is null)
                    {
                        topLeftCell = sheet.Cells[sheet.Cells.CurrentRegion.RowCount + i, 0];
                    }
                    else
                    {
                        topLeftCell = sheet.Cells["A" + new string(chart.BottomRightCell.ToString().Split(' ')[0].Substring(5).Where(p => char.IsDigit(p)).ToArray())];
                    }

                    chart = sheet.Charts.Add(item.Type);
                    // YValues lists column letters separated by ';', so "B; C" gives two series;
                    // blanks are dropped and spaces trimmed.
                    var yValues = item.YValues.Split(';').Where(p => !string.IsNullOrEmpty(p)).Select(p => p.Trim());
                    foreach (var y in yValues)
                    {
                        // Each series pairs the same XArg column with one Y column over identical
                        // row bounds, and takes its name from that Y column's header cell.
                        chart.Series.Add(sheet[string.Format("{0}{1}:{2}{3}", item.XArg, 2 + index, item.XArg, rowCount)],
                            sheet[string.Format("{0}{1}:{2}{3}", y, 2 + index, y, rowCount)])
                            .SeriesName.SetValue(sheet.Cells[string.Format("{0}{1}", y, 1 + index)].Value.ToString());
                    }
                    if (!string.IsNullOrEmpty(item.Title))
                    {
                        chart.Title.SetValue(item.Title);
                    }
                    chart.TopLeftCell = topLeftCell;
                    chart.Style = item.Style;
                }
            }
        }

        /// <summary>
        /// Writes a title above every worksheet: the title of an ExcelTitleAttribute on the type
        /// wins, otherwise the "ExcelTitle" option text; with neither, nothing changes. The region
        /// is measured before a new first row is inserted, which pushes header and data down by one
        /// row.
        /// </summary>
        private void SetWorkbookTitle(DevExpress.Spreadsheet.Workbook workbook, Type targetObject = null)
        {
            string title = null;
            if (targetObject != null)
            {
                title = targetObject.GetCustomAttribute<ExcelTitleAttribute>()?.Title;
            }

            if (title is null && !GetSettingFromOptions("ExcelTitle", out title))
            {
                return;
            }

            foreach (var sheet in workbook.Worksheets)
            {
                var columnCount = sheet.Cells.CurrentRegion.ColumnCount;
                var rowIndex = 0;
                sheet.Rows.Insert(0);

                DevExpress.Spreadsheet.CellRange cell;
                // With three or more columns the title range runs from A1 to the last column of
                // the region. Its letters come from the region's address text: the part after ':'
                // of its first comma-separated piece, with quotes and digits removed, so "A1:D11"
                // yields "D" and the merge covers A1:D1.
                if (columnCount - 1 > 1)
                {
                    var rangeColumn = sheet.Cells.CurrentRegion.ToString().Split(',')[0].Split(':').Last().Replace("\"", "");
                    rangeColumn = new string(rangeColumn.Where(p => !char.IsDigit(p)).ToArray());
                    cell = sheet.Range["A1:" + rangeColumn + "1"];
                    cell.Merge();
                }
                else
                {
                    cell = sheet.Cells[rowIndex, columnCount];
                }

                cell.Value = title;
                cell.Alignment.Horizontal = DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Center;
                if (CellBorder != null)
                {
                    SetCellBorder(cell, CellBorder);
                }

                // A1 and the cells of the merged range get the global content style; the type's
                // own attributes then go onto A1 through SetCellStyle, and with no type only the
                // global style and border apply.
                SetGlobalContentCellStyle(sheet.Cells[rowIndex, 0]);
                cell.ExistingCells?.ForEach(c => SetGlobalContentCellStyle(c));

                if (targetObject != null)
                {
                    SetCellStyle(sheet.Cells[rowIndex, 0], targetObject, null);
                }
            }
        }

        /// <summary>
        /// After FormatValue, the text is stored as a decimal only when the "KeepValueType" option
        /// is "True" in any letter case and the text parses, so "12.50" becomes the number 12.50;
        /// otherwise the text is stored as is. decimal.TryParse uses the current culture.
        /// </summary>
        private DevExpress.Spreadsheet.CellValue ConvertFormatValue(string value)
        {
            DevExpress.Spreadsheet.CellValue val = null;
            var formatValue = FormatValue(value);
            if (Options.TryGetValue("KeepValueType", out string keepValueType) && keepValueType.Equals("True", StringComparison.OrdinalIgnoreCase) && decimal.TryParse(formatValue, out decimal d1))
            {
                val = d1;
            }
            else
            {
                val = formatValue;
            }

            return val;
        }

        /// <summary>
        /// Property-aware variant: for any non-string property, formatted text that parses becomes
        /// a decimal regardless of the option, while a string property follows "KeepValueType".
        /// Formatted text "007" stays text for a string property, but becomes 7 when the option is
        /// "True" or the property is numeric.
        /// </summary>
        private DevExpress.Spreadsheet.CellValue ConvertFormatValue(string value, PropertyInfo property)
        {
            value = FormatValue(value);
            DevExpress.Spreadsheet.CellValue val = null;
            if (((property.PropertyType != typeof(string)) || Options.TryGetValue("KeepValueType", out var keepValueType) && keepValueType.Equals("True", StringComparison.OrdinalIgnoreCase)) && decimal.TryParse(value, out var result))
            {
                val = result;
            }
            else
            {
                val = value;
            }

            return val;
        }

        private void CellMerge(DevExpress.Spreadsheet.Workbook workbook, IReadOnlyList<int> colomnIndex)
        {

        }

        /// <summary>
        /// Reads the "ExcelDynamicHeader" option as a JSON object mapping a header to its
        /// replacement, so {"Name":"Full name"} renames the Name column; returns null when the
        /// option is missing. It is parsed anew on each call, and malformed JSON throws from
        /// Newtonsoft.Json into the caller.
        /// </summary>
        private IReadOnlyDictionary<string, string> GetDynamicHeaderMap()
        {
            IReadOnlyDictionary<string, string> dynamicHeader = null;
            if (Options.TryGetValue("ExcelDynamicHeader", out var jsonMap))
            {
                dynamicHeader = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonMap);
            }

            return dynamicHeader;
        }

        /// <summary>
        /// Writes a DataTable to a worksheet: the header in row 0 unless appending, values from row
        /// 1 or below the existing rows, then an order column for a fresh sheet. A non-empty
        /// TableName renames the sheet even when appending.
        /// </summary>
        private void WriteDatatableToWorksheet(DataTable dt, DevExpress.Spreadsheet.Worksheet worksheet, bool append = false)
        {
            if (!string.IsNullOrEmpty(dt.TableName))
            {
                worksheet.Name = dt.TableName;
            }

            int rowIndex = 0;
            if (!append)
            {
                var dynamicHeader = GetDynamicHeaderMap();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    var header = dt.Columns[i].ColumnName;
                    // Headers found in the dynamic map are replaced; others keep the column name.
                    if (dynamicHeader != null && dynamicHeader.TryGetValue(header, out var dynamicHeader1))
                    {
                        header = dynamicHeader1;
                    }

                    worksheet.Cells[0, i].Value = header;
                    SetGlobalHeaderCellStyle(worksheet.Cells[0, i]);
                    SetCellBorder(worksheet.Cells[0, i], CellBorder);
                }
            }
            else
            {
                // Appending continues right under the existing region: a sheet with a header and 5
                // rows has 6 region rows, so rowIndex is 5 and the first new row lands at index 6.
                // The existing header is kept and columns are written by position, so the table's
                // column order has to match the file.
                rowIndex = worksheet.Cells.CurrentRegion.RowCount - 1;
            }

            // No type is passed, so only the freeze options apply.
            SetFreezeView(worksheet);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var rowData = dt.Rows[i].ItemArray;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Values go through ToString; a DBNull cell gives an empty string and a null
                    // gives "", so every cell in the row is written.
                    worksheet.Cells[i + 1 + rowIndex, j].Value = ConvertFormatValue(rowData[j]?.ToString() ?? "");
                    SetGlobalContentCellStyle(worksheet.Cells[i + 1 + rowIndex, j]);
                    SetCellBorder(worksheet.Cells[i + 1 + rowIndex, j], CellBorder);
                }
            }

            if (!append)
            {
                // No type is passed, so the order column appears only when the
                // "ExcelAutoGeneritorOrderColumn" option is set.
                SetAutoGeneritorOrderColumn(worksheet, null);
            }
        }

        /// <summary>
        /// Applies column auto-fit and extra padding from the options, then again from attributes
        /// on the type; auto-fit runs before padding, so padding widens the fitted widths. When
        /// both the option and ExcelCellPaddingAttribute are set, both paddings are added. A
        /// non-integer "ExcelCellPadding" makes int.Parse throw.
        /// </summary>
        private void SetWorkbookCellFit(DevExpress.Spreadsheet.Workbook workbook, Type type = null)
        {
            if (GetSettingFromOptions("ExcelAutoFit", out _))
            {
                SetWorkbookAutoFit(workbook);
            }
            if (GetSettingFromOptions("ExcelCellPadding", out var padding))
            {
                SetWorkbookPadding(workbook, int.Parse(padding));
            }

            if (type != null)
            {
                if (type.GetCustomAttribute<ExcelAutoFitAttribute>() != null)
                {
                    SetWorkbookAutoFit(workbook);
                }

                var paddingAttribute = type.GetCustomAttribute<ExcelCellPaddingAttribute>();
                if (paddingAttribute != null)
                {
                    SetWorkbookPadding(workbook, paddingAttribute.Padding);
                }
            }
        }

        /// <summary>
        /// Adds v to the width of every column and the height of every row inside each sheet's
        /// current region, so v = 5 turns a column width of 20 into 25; cells outside the region
        /// keep their size.
        /// </summary>
        private void SetWorkbookPadding(DevExpress.Spreadsheet.Workbook workbook, int v)
        {
            foreach (var item in workbook.Worksheets)
            {
                var columnCount = item.Cells.CurrentRegion.ColumnCount;
                for (int i = 0; i < columnCount; i++)
                {
                    var column = item.Columns[i];
                    column.ColumnWidth = column.ColumnWidth + v;
                }

                var rowCount = item.Cells.CurrentRegion.RowCount;
                for (int i = 0; i < rowCount; i++)
                {
                    var row = item.Rows[i];
                    row.RowHeight = row.RowHeight + v;
                }
            }
        }

        private void SetWorkbookAutoFit(DevExpress.Spreadsheet.Workbook workbook)
        {
            // Fits only the columns spanned by each sheet's current region.
            workbook.Worksheets.ForEach(w => w.Columns.AutoFit(w.Cells.CurrentRegion.LeftColumnIndex, w.Cells.CurrentRegion.RightColumnIndex));
        }

        /// <summary>
        /// Border colour shared by the writers; null means no borders. The "CellBorder" option sets
        /// it, a CellBorderAttribute on the model type replaces it, and the value stays on the
        /// instance for later calls.
        /// </summary>
        public CellBorderAttribute CellBorder { get; set; }

        /// <summary>
        /// Writes a sequence of models, one per row, to the first worksheet of a new workbook, or
        /// of the existing file when appending. There is no try/catch here, so failures fault the
        /// returned task instead of yielding false.
        /// </summary>
        private Task<bool> EnumerableModelOutputAsync(string fileFullPath, bool append = false)
        {
            return Task.Run(() =>
            {
                var workbook = new DevExpress.Spreadsheet.Workbook();
                if (!append)
                {
                    workbook.CreateNewDocument();
                }
                else
                {
                    workbook.LoadDocument(fileFullPath);
                }

                var sheet = workbook.Worksheets.FirstOrDefault();
                // The model type is the first generic argument of T, so T must be a generic type
                // such as List<Model>; for an array type First() throws.
                var type = typeof(T).GetGenericArguments().First();
                var sheetName = type.GetCustomAttribute<ExcelSheetNameAttribute>()?.Name;
                if (!string.IsNullOrWhiteSpace(sheetName))
                {
                    sheet.Name = sheetName;
                }

                // A CellBorderAttribute on the model type overrides the option value for this and
                // later writes.
                CellBorder = type.GetCustomAttribute<CellBorderAttribute>() ?? CellBorder;
                // DeclaredOnly leaves out inherited properties; with IsIgnoreAttributeEnabled,
                // properties marked IgnoreAttribute are dropped too. Header and row writing use
                // this same array, so column positions agree.
                var props = IsIgnoreAttributeEnabled ?
                    type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.GetCustomAttribute<IgnoreAttribute>() is null).ToArray()
                    : type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                var index = 0;
                if (!append)
                {
                    BuildModelHeader(sheet, props, converters);
                }
                else
                {
                    // Same offset as for tables: new rows start right below the existing region.
                    index = sheet.Cells.CurrentRegion.RowCount - 1;
                }
                SetFreezeView(sheet, type);
                var data = ((IEnumerable)Data).Cast<object>().ToList();
                for (int i = 0; i < data.Count; i++)
                {
                    // Row 0 holds the header, so model i goes to row i + 1 + index.
                    WriteModelByRow(sheet, i + 1 + index, data[i], props, converters);
                }

                // The order column is inserted before the summary row is added, so the summary
                // region includes it and the summary row itself gets no number.
                if (!append)
                {
                    SetAutoGeneritorOrderColumn(sheet, type);
                    SetTotalSummaryByTypeAttribute(workbook, type);
                }
                // Title, fitting and charts also run when appending; the charts read row bounds
                // from the current region after the title is in place.
                SetWorkbookTitle(workbook, type);
                SetWorkbookCellFit(workbook, type);
                SetWorkbookChart(workbook, type);
                Options?.DocumentProcessed?.Invoke(workbook,
                    new DocumentProcessEventArgs
                    {
                        CurrentState = DocumentProcessorType.Write,
                        Source = fileFullPath
                    });
                SaveDocument(workbook, fileFullPath);
                return true;
            });
        }

        /// <summary>
        /// Template (cell) mode is used only when some property of T, inherited ones included,
        /// carries ExcelCellIndexAttribute and TemplateFile exists; otherwise the model becomes one
        /// row. The append flag is not passed to cell mode, which starts from the template.
        /// </summary>
        private Task<bool> ModelOutputAsync(string fileFullPath, bool append = false)
        {
            if (typeof(T).GetProperties().FirstOrDefault(p => p.GetCustomAttribute(typeof(ExcelCellIndexAttribute)) != null) != null
            && File.Exists(TemplateFile))
            {
                return CellModelOutputAsync(fileFullPath);
            }
            return DefaultModelOutputAsync(fileFullPath, append);
        }

        /// <summary>
        /// Loads TemplateFile, writes each property marked with ExcelCellIndexAttribute into the
        /// cell named by the attribute's Index on the first worksheet, and saves the result to
        /// fileFullPath. A property with several such attributes gets its value in each of those
        /// cells.
        /// </summary>
        private Task<bool> CellModelOutputAsync(string fileFullPath)
        {
            return Task.Run(() =>
            {
                var workbook = new DevExpress.Spreadsheet.Workbook();
                try
                {
                    workbook.LoadDocument(TemplateFile);
                    var worksheet = workbook.Worksheets[0];
                    var props = typeof(T).GetProperties();
                    CellBorder = typeof(T).GetCustomAttribute<CellBorderAttribute>() ?? CellBorder;
                    for (int i = 0; i < props.Length; i++)
                    {
                        // GetCustomAttributes returns an empty sequence for unmarked properties,
                        // so the inner loop simply skips them.
                        var index = props[i].GetCustomAttributes<ExcelCellIndexAttribute>();
                        if (index != null)
                        {
                            foreach (var item in index)
                            {
                                var cell = worksheet.Cells[item.Index];
                                var value = props[i].GetValue(Data);
                                var formatterConvert = props[i].GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                                if (formatterConvert != null)
                                {
                                    var converter = converters.FirstOrDefault(p => p.GetType() == formatterConvert.ConverterType);
                                    if (converter != null)
                                    {
                                        // The converter's ConvertBack gets the whole model, not
                                        // the property value, so it can build the cell text from
                                        // several properties; without a matching converter among
                                        // those injected, the raw value is kept.
                                        value = converter.ConvertBack(Data, typeof(string), null, CultureInfo);
                                    }
                                }

                                // The formatted text goes through the option-driven overload, so
                                // numbers become numeric cells only with "KeepValueType".
                                cell.Value = ConvertFormatValue(value?.ToString() ?? "");
                                // Passing Data as sender lets FontColorAttribute converters colour
                                // the cell from the model.
                                SetCellStyle(cell, props[i], Data);
                            }
                        }
                    }

                    Options?.DocumentProcessed?.Invoke(workbook,
                        new DocumentProcessEventArgs
                        {
                            CurrentState = DocumentProcessorType.Write,
                            Source = fileFullPath
                        });
                    SaveDocument(workbook, fileFullPath);
                    return true;
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }
                finally
                {
                    workbook.Dispose();
                }

                return false;
            });
        }

        /// <summary>
        /// Writes a single model as one row; in both branches a freshly added worksheet receives
        /// it.
        /// </summary>
        private Task<bool> DefaultModelOutputAsync(string fileFullPath, bool append = false)
        {
            return Task.Run(() =>
            {
                var workbook = new DevExpress.Spreadsheet.Workbook();
                try
                {
                    DevExpress.Spreadsheet.Worksheet worksheet;
                    if (!append)
                    {
                        workbook.CreateNewDocument();
                        worksheet = workbook.Worksheets.Add();
                    }
                    else
                    {
                        workbook.LoadDocument(fileFullPath);
                        worksheet = workbook.Worksheets.Add();
                    }

                    var sheetName = typeof(T).GetCustomAttribute<ExcelSheetNameAttribute>()?.Name;
                    if (!string.IsNullOrWhiteSpace(sheetName))
                    {
                        worksheet.Name = sheetName;
                    }
                    // As in EnumerableModelOutputAsync, only properties declared on T itself are
                    // written, minus ignored ones when that switch is on.
                    var props = IsIgnoreAttributeEnabled ?
                        typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.GetCustomAttribute<IgnoreAttribute>() == null).ToArray()
                        : typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    CellBorder = typeof(T).GetCustomAttribute<CellBorderAttribute>() ?? CellBorder;
                    var rowIndex = 0;
                    if (!append)
                    {
                        BuildModelHeader(worksheet, props, converters);
                    }
                    else
                    {
                        rowIndex = worksheet.Cells.CurrentRegion.RowCount - 1;
                    }
                    SetFreezeView(worksheet, typeof(T));
                    // Data itself is the row object here.
                    WriteModelByRow(worksheet, 1 + rowIndex, Data, props, converters);

                    if (!append)
                    {
                        // The order column numbers the single data row as 1, and a configured
                        // summary row reports a count of 1.
                        SetAutoGeneritorOrderColumn(worksheet, typeof(T));
                        SetTotalSummaryByTypeAttribute(workbook, typeof(T));
                    }

                    SetWorkbookTitle(workbook, typeof(T));
                    SetWorkbookCellFit(workbook, typeof(T));
                    SetWorkbookChart(workbook, typeof(T));
                    Options?.DocumentProcessed?.Invoke(workbook,
                        new DocumentProcessEventArgs
                        {
                            CurrentState = DocumentProcessorType.Write,
                            Source = fileFullPath
                        });
                    SaveDocument(workbook, fileFullPath);
                    return true;
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }
                finally
                {
                    workbook.Dispose();
                }

                return false;
            });
        }

        /// <summary>
        /// Writes row 0 for the model properties. The header starts as the property name, is
        /// replaced by ExcelHeaderAttribute, then by the ExcelDynamicHeaderAttribute converter's
        /// result for its Key, falling back to the property name when that yields null, and finally
        /// is looked up in the "ExcelDynamicHeader" map. Amount with an ExcelHeaderAttribute whose
        /// Header is "Total" and a map {"Total":"Sum"} gets "Sum".
        /// </summary>
        private void BuildModelHeader(DevExpress.Spreadsheet.Worksheet worksheet, PropertyInfo[] props, IEnumerable<IValueConverter> converters)
        {
            var dynamicHeader = GetDynamicHeaderMap();
            for (int i = 0; i < props.Length; i++)
            {
                var header = props[i].Name;
                var headerAttribute = props[i].GetCustomAttribute(typeof(ExcelHeaderAttribute)) as ExcelHeaderAttribute;
                if (headerAttribute != null)
                {
                    header = headerAttribute.Header;
                }

                var dynamicHeaderAttribute = props[i].GetCustomAttribute(typeof(ExcelDynamicHeaderAttribute)) as ExcelDynamicHeaderAttribute;
                if (dynamicHeaderAttribute != null)
                {
                    // The converter is taken from the injected list by exact type, otherwise
                    // created with Activator.CreateInstance, which needs a public parameterless
                    // constructor; a created object that is not an IValueConverter becomes null.
                    var converter = converters.FirstOrDefault(p => p.GetType() == dynamicHeaderAttribute.HeaderConverter)
                        ?? Activator.CreateInstance(dynamicHeaderAttribute.HeaderConverter) as IValueConverter;
                    header = converter?.Convert(dynamicHeaderAttribute.Key, typeof(string), null, CultureInfo)?.ToString() ?? props[i].Name;
                }

                if (dynamicHeader != null && dynamicHeader.TryGetValue(header, out var newHeader))
                {
                    header = newHeader;
                }

                var columnIndex = props[i].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) as ExcelColumnIndexAttribute;
                // ExcelColumnIndexAttribute places the column explicitly; otherwise the property's
                // position in props is used. Two properties resolving to the same index write to
                // the same cell, and the later one wins.
                var index = columnIndex is null ? i : columnIndex.Index;
                worksheet.Cells[0, index].Value = header;
                SetGlobalHeaderCellStyle(worksheet.Cells[0, index]);
                // Property attributes are applied after the global header style, so they take
                // precedence.
                SetCellStyle(worksheet.Cells[0, index], props[i], null);
            }
        }

        /// <summary>
        /// Writes one model into row, using the same column rule as BuildModelHeader so values sit
        /// under their headers. A BitmapImage or Stream value becomes a picture, anything else text
        /// or a number through ConvertFormatValue. Each written cell then gets the global content
        /// style and the property's attributes.
        /// </summary>
        private void WriteModelByRow(DevExpress.Spreadsheet.Worksheet worksheet, int row, object data, PropertyInfo[] props, IEnumerable<IValueConverter> converters)
        {
            for (int j = 0; j < props.Length; j++)
            {
                object value;
                try
                {
                    value = props[j].GetValue(data);
                }
                catch (TargetInvocationException)
                {
                    // A getter that throws skips this column for the row, leaving the cell empty
                    // and unstyled.
                    continue;
                }

                var index = j;
                var columnIndex = props[j].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) as ExcelColumnIndexAttribute;
                if (columnIndex != null)
                {
                    index = columnIndex.Index;
                }

                var formatterConvert = props[j].GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                if (formatterConvert != null)
                {
                    var converter = converters.FirstOrDefault(p => p.GetType() == formatterConvert.ConverterType);
                    if (converter != null)
                    {
                        // As in cell mode, ConvertBack receives the whole model, and its result
                        // replaces the property value.
                        value = converter.ConvertBack(data, typeof(string), null, CultureInfo);
                    }
                }

                if (value is BitmapImage imageSource)
                {
                    // BitmapImage belongs to the thread that created it, so its sources are read
                    // on that thread's dispatcher. This call blocks the export task until the
                    // dispatcher runs it. A frozen one has no dispatcher and is read on this
                    // thread.
                    Action addPicture = () =>
                    {
                        try
                        {
                            DevExpress.Spreadsheet.Picture image = null;
                            // StreamSource is preferred over UriSource; with neither, no picture
                            // is added, but the cell is still styled below.
                            if (imageSource.StreamSource != null)
                            {
                                image = worksheet.Pictures.AddPicture(DevExpress.Spreadsheet.SpreadsheetImageSource.FromStream(imageSource.StreamSource), worksheet.Cells[row, index]);
                            }
                            else if (imageSource.UriSource != null)
                            {
                                // The URI's string form is handed to AddPicture as the picture
                                // location.
                                image = worksheet.Pictures.AddPicture(imageSource.UriSource.ToString(), worksheet.Cells[row, index]);
                            }

                            var imageScale = props[j].GetCustomAttribute<ImageScaleAttribute>();
                            if (image != null && imageScale != null)
                            {
                                // Sizes are multiplied, so a ScaleX of 0.5 turns a picture 200
                                // wide into one 100 wide.
                                image.Width *= imageScale.ScaleX;
                                image.Height *= imageScale.ScaleY;
                            }
                        }
                        catch (Exception ex)
                        {
                            log?.Error(ex);
                        }
                    };
                    if (imageSource.Dispatcher != null) imageSource.Dispatcher.Invoke(addPicture); else addPicture();
                }
                else if (value is Stream stream)
                {
                    try
                    {
                        // Any failure while adding the picture is logged, and the column is left
                        // without one for this row.
                        var image = worksheet.Pictures.AddPicture(DevExpress.Spreadsheet.SpreadsheetImageSource.FromStream(stream), worksheet.Cells[row, index]);

                        var imageScale = props[j].GetCustomAttribute<ImageScaleAttribute>();
                        if (image != null && imageScale != null)
                        {
                            image.Width *= imageScale.ScaleX;
                            image.Height *= imageScale.ScaleY;
                        }
                    }
                    catch (Exception ex)
                    {
                        log?.Error(ex);
                    }
                }
                else
                {
                    // Set cell value
                    worksheet.Cells[row, index].Value = ConvertFormatValue(value?.ToString() ?? "", props[j]);
                }

                // Styling comes after the value or picture, so it runs for picture cells too.
                SetGlobalContentCellStyle(worksheet.Cells[row, index]);
                SetCellStyle(worksheet.Cells[row, index], props[j], data);
            }
        }

        /// <summary>
        /// Writes Data as one DataTable to the first worksheet of a new workbook, or of the loaded
        /// file when appending.
        /// </summary>
        private Task<bool> DataTableOutputAsync(string fileFullPath, bool append = false)
        {
            return Task.Run(() =>
            {
                var workbook = new DevExpress.Spreadsheet.Workbook();
                try
                {
                    if (append)
                    {
                        workbook.LoadDocument(fileFullPath);
                    }
                    else
                    {
                        workbook.CreateNewDocument();
                    }
                    WriteDatatableToWorksheet(Data as DataTable, workbook.Worksheets.FirstOrDefault(), append);
                    if (!append)
                    {
                        SetTotalSummaryByDataTable(workbook);
                    }
                    SetWorkbookTitle(workbook);
                    SetWorkbookCellFit(workbook);
                    Options?.DocumentProcessed?.Invoke(workbook,
                        new DocumentProcessEventArgs
                        {
                            CurrentState = DocumentProcessorType.Write,
                            Source = fileFullPath
                        });
                    SaveDocument(workbook, fileFullPath);
                    return true;
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }
                finally
                {
                    workbook.Dispose();
                }

                return false;
            });
        }

        /// <summary>
        /// 根据配置添加统计行
        /// </summary>
        /// <param name="workbook"></param>
        private void SetTotalSummaryByDataTable(DevExpress.Spreadsheet.Workbook workbook)
        {
            // The option's value is the summary label; an empty value falls back to the default
            // label in SetTotalSummary.
            if (GetSettingFromOptions("ExcelTotalSummary", out var title))
            {
                SetTotalSummary(workbook, title);
            }
        }

        /// <summary>
        /// A TotalSummaryAttribute on the model type wins over the option; a null type goes
        /// straight to the option.
        /// </summary>
        private void SetTotalSummaryByTypeAttribute(DevExpress.Spreadsheet.Workbook workbook, Type type)
        {
            var totalSummaryAttribute = type?.GetCustomAttribute<TotalSummaryAttribute>();
            if (totalSummaryAttribute != null)
            {
                SetTotalSummary(workbook, totalSummaryAttribute.TotalSummaryTitle);
            }
            else if (GetSettingFromOptions("ExcelTotalSummary", out var title))
            {
                SetTotalSummary(workbook, title);
            }
        }

        /// <summary>
        /// Adds a row below each sheet's region, with the label in column A and the number of data
        /// rows next to it. Sheets with fewer than two columns or rows are skipped, so a header
        /// without data gets no summary. Example: a header plus 10 data rows gives rowCount 11, the
        /// label goes to row index 11, rowCount becomes the 1-based row 12, and the value is 12 - 2
        /// = 10.
        /// </summary>
        private void SetTotalSummary(DevExpress.Spreadsheet.Workbook workbook, string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                // Fallback label when neither attribute nor option supplies one.
                title = "统计";
            }

            foreach (var sheet in workbook.Worksheets)
            {
                var columnCount = sheet.Cells.CurrentRegion.ColumnCount;
                var rowCount = sheet.Cells.CurrentRegion.RowCount;
                if (columnCount >= 2 && rowCount >= 2)
                {
                    sheet.Cells[rowCount, 0].Value = title;
                    rowCount++;
                    DevExpress.Spreadsheet.CellRange cell;
                    // With three or more columns, a range is merged to hold the count; it runs
                    // from column B on the new row to the end reference taken from the region's
                    // address text. With two columns, the count goes into column B of the new row.
                    if (columnCount - 1 > 1)
                    {
                        var rangeColumn = sheet.Cells.CurrentRegion.ToString().Split(',')[0].Split(':').Last().Replace("\"", "");
                        cell = sheet.Range[string.Format("B{0}:{1}", rowCount, rangeColumn)];
                        cell.Merge();
                    }
                    else
                    {
                        cell = sheet.Cells[rowCount - 1, columnCount - 1];
                    }

                    cell.Value = rowCount - 2;
                    cell.Alignment.Horizontal = DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Right;
                    if (CellBorder != null)
                    {
                        SetCellBorder(sheet.Cells[rowCount - 1, 0], CellBorder);
                        SetCellBorder(cell, CellBorder);
                    }

                    SetGlobalContentCellStyle(sheet.Cells[rowCount - 1, 0]);
                    cell.ExistingCells?.ForEach(c => SetGlobalContentCellStyle(c));
                }
            }

        }

        /// <summary>
        /// Applies the "ExcelHeader..." options to a header cell. Alignment values must be member
        /// names of the DevExpress alignment enums, matched with case, and Enum.Parse throws for
        /// other text. Bold and Italic follow only whether the key exists: a value of "False" still
        /// turns them on, and a missing key turns them off. Font size is parsed with double.Parse
        /// and colours with ColorStringParse.
        /// </summary>
        private void SetGlobalHeaderCellStyle(DevExpress.Spreadsheet.Cell cell)
        {
            if (GetSettingFromOptions("ExcelHeaderHorizontalAlignment", out var alignment))
            {
                cell.Alignment.Horizontal = (DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment), alignment);
            }

            if (GetSettingFromOptions("ExcelHeaderVerticalAlignment", out var vAlignment))
            {
                cell.Alignment.Vertical = (DevExpress.Spreadsheet.SpreadsheetVerticalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetVerticalAlignment), vAlignment);
            }

            cell.Font.Bold = GetSettingFromOptions("ExcelHeaderBold", out _);
            cell.Font.Italic = GetSettingFromOptions("ExcelHeaderItalic", out _);
            if (GetSettingFromOptions("ExcelHeaderFont", out var font))
            {
                cell.Font.Name = font;
            }

            if (GetSettingFromOptions("ExcelHeaderFontSize", out var fontSize))
            {
                cell.Font.Size = double.Parse(fontSize);
            }

            if (GetSettingFromOptions("ExcelHeaderBackground", out var background))
            {
                var (R, G, B) = ColorStringParse(background);
                cell.Fill.BackgroundColor = Color.FromArgb(R, G, B);
            }

            if (GetSettingFromOptions("ExcelHeaderForeground", out var foreground))
            {
                var (R, G, B) = ColorStringParse(foreground);
                cell.Font.Color = Color.FromArgb(R, G, B);
            }
        }

        /// <summary>
        /// Content-cell counterpart of SetGlobalHeaderCellStyle, using the "ExcelContent..." keys,
        /// plus alternating-row colours.
        /// </summary>
        private void SetGlobalContentCellStyle(DevExpress.Spreadsheet.Cell cell)
        {
            if (GetSettingFromOptions("ExcelContentHorizontalAlignment", out var alignment))
            {
                cell.Alignment.Horizontal = (DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment), alignment);
            }

            if (GetSettingFromOptions("ExcelContentVerticalAlignment", out var vAlignment))
            {
                cell.Alignment.Vertical = (DevExpress.Spreadsheet.SpreadsheetVerticalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetVerticalAlignment), vAlignment);
            }

            cell.Font.Bold = GetSettingFromOptions("ExcelContentBold", out _);
            cell.Font.Italic = GetSettingFromOptions("ExcelContentItalic", out _);
            if (GetSettingFromOptions("ExcelContentFont", out var font))
            {
                cell.Font.Name = font;
            }

            if (GetSettingFromOptions("ExcelContentFontSize", out var fontSize))
            {
                cell.Font.Size = double.Parse(fontSize);
            }

            if (GetSettingFromOptions("ExcelContentBackground", out var background))
            {
                var (R, G, B) = ColorStringParse(background);
                cell.Fill.BackgroundColor = Color.FromArgb(R, G, B);
            }

            if (GetSettingFromOptions("ExcelContentForeground", out var foreground))
            {
                var (R, G, B) = ColorStringParse(foreground);
                cell.Font.Color = Color.FromArgb(R, G, B);
            }

            // RowIndex is 0-based and read now, before any title row shifts the sheet; with the
            // header in row 0, the alternating colours fall on the second, fourth and later
            // even-indexed data rows. They are applied after the plain content colours and
            // override them.
            if (cell.RowIndex % 2 == 0 && GetSettingFromOptions("ExcelAlternatingRowBackground", out var bg))
            {
                var (R, G, B) = ColorStringParse(bg);
                cell.Fill.BackgroundColor = Color.FromArgb(R, G, B);
            }

            if (cell.RowIndex % 2 == 0 && GetSettingFromOptions("ExcelAlternatingRowForeground", out var fg))
            {
                var (R, G, B) = ColorStringParse(fg);
                cell.Font.Color = Color.FromArgb(R, G, B);
            }
        }

        /// <summary>
        /// Type-level attributes, used for the title cell.
        /// </summary>
        private void SetCellStyle(DevExpress.Spreadsheet.Cell cell, Type typeInfo, object sender)
        {
            var attributes = typeInfo?.GetCustomAttributes()?.ToArray() ?? Array.Empty<Attribute>();
            SetCellStyleInternal(cell, attributes, sender);
        }

        /// <summary>
        /// Property-level attributes, used for header, data and template cells.
        /// </summary>
        private void SetCellStyle(DevExpress.Spreadsheet.Cell cell, PropertyInfo propertyInfo, object sender)
        {
            var attributes = propertyInfo?.GetCustomAttributes()?.ToArray() ?? Array.Empty<Attribute>();
            SetCellStyleInternal(cell, attributes, sender);
        }

        /// <summary>
        /// Applies the first attribute of each kind found, subclasses included, on top of whatever
        /// style the cell already has. The border falls back to the shared CellBorder when no
        /// CellBorderAttribute is present.
        /// </summary>
        private void SetCellStyleInternal(DevExpress.Spreadsheet.Cell cell, Attribute[] attributes, object sender)
        {
            var cellBorderAttribute = (attributes.FirstOrDefault(p => typeof(CellBorderAttribute).IsAssignableFrom(p.GetType())) as CellBorderAttribute) ?? CellBorder;
            SetCellBorder(cell, cellBorderAttribute);

            var fontFamilyAttribute = attributes.FirstOrDefault(p => typeof(FontFamilyAttribute).IsAssignableFrom(p.GetType())) as FontFamilyAttribute;
            if (fontFamilyAttribute != null)
            {
                cell.Font.Name = fontFamilyAttribute.FontName;
            }

            var fontSizeAttribute = attributes.FirstOrDefault(p => typeof(FontSizeAttribute).IsAssignableFrom(p.GetType())) as FontSizeAttribute;
            if (fontSizeAttribute != null)
            {
                cell.Font.Size = fontSizeAttribute.FontSize;
            }

            if ((attributes.FirstOrDefault(p => typeof(FontBoldAttribute).IsAssignableFrom(p.GetType())) as FontBoldAttribute) != null)
            {
                cell.Font.Bold = true;
            }

            if ((attributes.FirstOrDefault(p => typeof(FontItalicAttribute).IsAssignableFrom(p.GetType())) as FontItalicAttribute) != null)
            {
                cell.Font.Italic = true;
            }

            var fontColor = attributes.FirstOrDefault(p => typeof(FontColorAttribute).IsAssignableFrom(p.GetType())) as FontColorAttribute;
            if (fontColor != null)
            {
                // With AlternatingRow set, the colours apply only to even RowIndex values, the
                // same rows the global alternating colours use.
                if (!fontColor.AlternatingRow || cell.RowIndex % 2 == 0)
                {
                    if (fontColor.ForegroundConverter != null)
                    {
                        // The converter is found among the injected ones by assignability,
                        // otherwise created. It gets the row model (or Data) as value when one is
                        // passed, otherwise the cell's text, with Data as parameter. A string
                        // result becomes the colour; an exception or a non-string result leaves
                        // the attribute's own Foreground.
                        var converter = converters.FirstOrDefault(p => fontColor.ForegroundConverter.IsAssignableFrom(p.GetType()))
                            ?? Activator.CreateInstance(fontColor.ForegroundConverter) as IValueConverter;
                        if (converter != null)
                        {
                            try
                            {
                                if (converter.Convert(sender ?? cell?.Value?.ToString(), typeof(string), Data, CultureInfo) is string s)
                                {
                                    fontColor.Foreground = s;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(fontColor.Foreground))
                    {
                        var (R, G, B) = ColorStringParse(fontColor.Foreground);
                        // Alpha 255 keeps the colour opaque.
                        cell.Font.Color = Color.FromArgb(255, R, G, B);
                    }

                    // Background follows the same converter rule as the foreground.
                    if (fontColor.BackgroundConverter != null)
                    {
                        var converter = converters.FirstOrDefault(p => fontColor.BackgroundConverter.IsAssignableFrom(p.GetType()))
                            ?? Activator.CreateInstance(fontColor.BackgroundConverter) as IValueConverter;
                        if (converter != null)
                        {
                            try
                            {
                                if (converter.Convert(sender ?? cell?.Value?.ToString(), typeof(string), Data, CultureInfo) is string s)
                                {
                                    fontColor.Background = s;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(fontColor.Background))
                    {
                        var (R, G, B) = ColorStringParse(fontColor.Background);
                        cell.Fill.BackgroundColor = Color.FromArgb(255, R, G, B);
                    }
                }
            }

            var horizontalAlignment = attributes.FirstOrDefault(p => typeof(ExcelHorizontalAlignmentAttribute).IsAssignableFrom(p.GetType())) as ExcelHorizontalAlignmentAttribute;
            if (horizontalAlignment != null)
            {
                // The alignment is mapped by enum member name, so each ExcelHorizontalAlignment
                // name used must also exist in the DevExpress enum, or Enum.Parse throws.
                cell.Alignment.Horizontal = (DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment),
                    Enum.GetName(typeof(ExcelHorizontalAlignment), horizontalAlignment.Alignment));
            }

            var verticalAlgnment = attributes.FirstOrDefault(p => typeof(ExcelVerticalAlignmentAttribute).IsAssignableFrom(p.GetType())) as ExcelVerticalAlignmentAttribute;
            if (verticalAlgnment != null)
            {
                cell.Alignment.Vertical = (DevExpress.Spreadsheet.SpreadsheetVerticalAlignment)Enum.Parse(typeof(DevExpress.Spreadsheet.SpreadsheetVerticalAlignment),
                    Enum.GetName(typeof(ExcelVerticalAlignment), verticalAlgnment.Alignment));
            }

            var imageScale = attributes.FirstOrDefault(p => typeof(ImageScaleAttribute).IsAssignableFrom(p.GetType())) as ImageScaleAttribute;
            if (imageScale != null)
            {
                // Looks for a picture whose top-left or bottom-right anchor is this cell and
                // scales it; a cell without such a picture is left unchanged.
                var image = cell.Worksheet.Pictures.FirstOrDefault(p => p.BottomRightCell == cell || p.TopLeftCell == cell);
                if (image != null)
                {
                    image.Height = image.Height * imageScale.ScaleY;
                    image.Width = image.Width * imageScale.ScaleX;
                }
            }
        }

        /// <summary>
        /// Inserts a numbering column at A. Its header comes from AutoGeneritorOrderColumnAttribute
        /// on the type, else from the "ExcelAutoGeneritorOrderColumn" option; with neither, the
        /// sheet is untouched.
        /// </summary>
        private void SetAutoGeneritorOrderColumn(DevExpress.Spreadsheet.Worksheet sheet, Type type)
        {
            string title;
            var orderColumnAttribute = type?.GetCustomAttribute<AutoGeneritorOrderColumnAttribute>();
            if (orderColumnAttribute != null)
            {
                title = orderColumnAttribute.ColumnName;
            }
            else if (!GetSettingFromOptions("ExcelAutoGeneritorOrderColumn", out title))
            {
                return;
            }

            var firstCellValue = sheet.Cells[0, 0].Value?.ToString();
            // When A1 already holds the title, no column is inserted, so the existing column is
            // renumbered rather than doubled.
            if (firstCellValue != title)
            {
                sheet.Columns.Insert(0);
                sheet.Cells[0, 0].Value = title;
            }

            SetGlobalHeaderCellStyle(sheet.Cells[0, 0]);
            SetCellBorder(sheet.Cells[0, 0], CellBorder);
            // Rows are counted after the insert and numbered by their index from 1 to rows - 1, so
            // a header plus 3 data rows gives 1, 2 and 3. This runs before the summary and title
            // rows are added, so neither gets a number.
            var rows = sheet.Cells.CurrentRegion.RowCount;
            for (int i = 1; i < rows; i++)
            {
                sheet.Cells[i, 0].Value = i;
                SetGlobalContentCellStyle(sheet.Cells[i, 0]);
                SetCellBorder(sheet.Cells[i, 0], CellBorder);
            }
        }

        /// <summary>
        /// An ExcelFreezeViewAttribute on the type decides alone: its Rows and Columns apply when
        /// not below zero, and the options are then ignored. Without it, the "ExcelFreezeRows" and
        /// "ExcelFreezeColumns" options apply, and values that are not integers or are negative are
        /// skipped.
        /// </summary>
        private void SetFreezeView(DevExpress.Spreadsheet.Worksheet sheet, Type type = null)
        {
            var freezeView = type?.GetCustomAttribute<ExcelFreezeViewAttribute>();
            if (freezeView != null)
            {
                if (freezeView.Columns > -1)
                {
                    sheet.FreezeColumns(freezeView.Columns);
                }
                if (freezeView.Rows > -1)
                {
                    sheet.FreezeRows(freezeView.Rows);
                }

                return;
            }

            if (GetSettingFromOptions("ExcelFreezeRows", out var rowValue)
                && int.TryParse(rowValue, out int rows) && rows > -1)
            {
                sheet.FreezeRows(rows);
            }

            if (GetSettingFromOptions("ExcelFreezeColumns", out var columnsValue)
                && int.TryParse(columnsValue, out int columns) && columns > -1)
            {
                sheet.FreezeColumns(columns);
            }
        }

        /// <summary>
        /// Draws thin outside borders in the attribute's BorderColor; for a merged range this
        /// frames the whole range.
        /// </summary>
        private void SetCellBorder(DevExpress.Spreadsheet.CellRange cell, CellBorderAttribute cellBorderAttribute)
        {
            if (cellBorderAttribute is null)
            {
                return;
            }

            cell.Borders.SetOutsideBorders(cellBorderAttribute.BorderColor, DevExpress.Spreadsheet.BorderLineStyle.Thin);
        }

        /// <summary>
        /// True whenever the key exists, even if its value is empty; several callers treat presence
        /// as the switch and use v only as a label or number.
        /// </summary>
        private bool GetSettingFromOptions(string key, out string v)
        {
            if (Options.Options.TryGetValue(key, out v))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads TemplateFile rather than a path argument. T takes the DataTable path when a
        /// DataTable can be assigned to it, that is, when T is DataTable or one of its base types
        /// or interfaces.
        /// </summary>
        public override Task<IReadOnlyList<T>> ReadAsync()
        {
            if (typeof(T).IsAssignableFrom(typeof(DataTable)))
            {
                return ReadToDataTableAsync(TemplateFile);
            }

            return ReadToModelAsync(TemplateFile);
        }

        /// <summary>
        /// Cell mode is picked when any property of T, inherited ones included, carries
        /// ExcelCellIndexAttribute.
        /// </summary>
        public Task<IReadOnlyList<T>> ReadToModelAsync(string file)
        {
            var item = typeof(T).GetProperties().FirstOrDefault(p => p.GetCustomAttribute(typeof(ExcelCellIndexAttribute)) != null);
            if (item != null)
            {
                return CellModeReadToModelAsync(file);
            }

            return DefaultReadToModelAsync(file);
        }

        /// <summary>
        /// Builds one model from the first worksheet, reading the cell named by the last
        /// ExcelCellIndexAttribute of each declared property. It returns a list holding that model;
        /// when a step throws, the error is logged and the list holds whatever was added before it.
        /// </summary>
        private Task<IReadOnlyList<T>> CellModeReadToModelAsync(string file)
        {
            return Task.Run<IReadOnlyList<T>>(() =>
            {
                var datas = new List<T>();
                try
                {
                    var workbook = new DevExpress.Spreadsheet.Workbook();
                    workbook.LoadDocument(file);
                    var sheet = workbook.Worksheets.First();
                    // Two properties naming the same cell make ToDictionary throw, which ends the
                    // read with an empty list.
                    var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .Where(p => p.GetCustomAttributes(typeof(ExcelCellIndexAttribute)) is { } p1 && p1.Count() > 0)
                        .ToDictionary(k => ((ExcelCellIndexAttribute)k.GetCustomAttributes(typeof(ExcelCellIndexAttribute)).Last()).Index, v =>
                        {
                            var formatterConvert = v.GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                            if (formatterConvert != null)
                            {
                                return new { PropertyInfo = v, ConverterClass = formatterConvert.ConverterType };
                            }

                            return new { PropertyInfo = v, ConverterClass = (Type)null };
                        });
                    // Values are set by property name through the ControlPropertyBinding handler,
                    // created reflectively with a null constructor argument when no host provides
                    // one. The handler receives text, so converting to the property type is left
                    // to it.
                    var propertyHandler = AppHost.Current?.PluginProvider.Get<IEnumerable<IPropertyHandler>>().FirstOrDefault(p => p.GetType().FullName == "WelleNo.Plugin.DataBinding.ControlPropertyBinding")
                         ?? Activator.CreateInstance(typeof(AppHost).Assembly.GetType("WelleNo.Plugin.DataBinding.ControlPropertyBinding"), new object[] { null }) as IPropertyHandler;
                    var model = (T)Activator.CreateInstance(typeof(T));
                    foreach (var item in props)
                    {
                        var value = sheet.Cells[item.Key]?.Value.ToString();
                        // Empty cells leave the property at the value set by the parameterless
                        // constructor.
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (item.Value.ConverterClass != null)
                            {
                                var converter = converters.FirstOrDefault(p => p.GetType() == item.Value.ConverterClass);
                                if (converter != null)
                                {
                                    // A formatter converter turns the cell text toward the
                                    // property type, and the result goes back to text for the
                                    // handler.
                                    value = converter.Convert(value, item.Value.PropertyInfo.PropertyType, null, CultureInfo)?.ToString();
                                }
                            }

                            propertyHandler.SetProperty(model, new Plugin.Models.ControlProperty
                            {
                                Property = item.Value.PropertyInfo.Name,
                                Value = value
                            });
                        }
                    }
                    datas.Add(model);
                    Options?.DocumentProcessed?.Invoke(workbook, new DocumentProcessEventArgs()
                    {
                        CurrentState = DocumentProcessorType.Write,
                        Source = datas
                    });
                    workbook.Dispose();
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }

                return datas;
            });
        }

        /// <summary>
        /// Reads the first worksheet into models. Row 0 gives column names up to the first empty
        /// header, and each later row becomes a model until a row sets no property.
        /// </summary>
        private Task<IReadOnlyList<T>> DefaultReadToModelAsync(string file)
        {
            return Task.Run<IReadOnlyList<T>>(() =>
            {
                var datas = new List<T>();
                try
                {
                    var workbook = new DevExpress.Spreadsheet.Workbook();
                    workbook.LoadDocument(file);
                    var sheet = workbook.Worksheets.First();
                    var columnNames = GetColumnNames(sheet.Columns);
                    // Converters and the property handler come from AppHost here, not from the
                    // injected list; if AppHost.Current or the handler is missing, the exception
                    // ends the read and the models gathered so far are returned.
                    var converters = AppHost.Current.PluginProvider.Get<IEnumerable<IValueConverter>>();
                    var indexMode = false;
                    // Each key is the ExcelColumnIndexAttribute index as text, else the header the
                    // dynamic-header converter yields, else the ExcelHeaderAttribute text, else
                    // the property name. Any property with a column index switches the whole read
                    // to index mode.
                    var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .ToDictionary(k =>
                        {
                            var attribute = k.GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) as ExcelColumnIndexAttribute;
                            if (attribute != null)
                            {
                                indexMode = true;
                                return attribute.Index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            }

                            var dynamicHeaderAttribute = k.GetCustomAttribute(typeof(ExcelDynamicHeaderAttribute)) as ExcelDynamicHeaderAttribute;
                            if (dynamicHeaderAttribute != null)
                            {
                                IValueConverter converter = converters.FirstOrDefault(p => dynamicHeaderAttribute.HeaderConverter == p.GetType())
                                    ?? Activator.CreateInstance(dynamicHeaderAttribute.HeaderConverter) as IValueConverter;
                                var header = converter?.Convert(dynamicHeaderAttribute.Key, typeof(string), null, CultureInfo)?.ToString();
                                if (header != null)
                                {
                                    return header;
                                }
                            }

                            var headerAttribute = k.GetCustomAttribute(typeof(ExcelHeaderAttribute)) as ExcelHeaderAttribute;
                            if (headerAttribute != null)
                            {
                                return headerAttribute.Header;
                            }

                            return k.Name;
                        },
                        v =>
                        {
                            var formatterConvert = v.GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                            if (formatterConvert != null)
                            {
                                return new { PropertyInfo = v, ConverterClass = formatterConvert.ConverterType };
                            }

                            return new { PropertyInfo = v, ConverterClass = (Type)null };
                        });
                    // Row 0 is the header, so reading starts at row 1.
                    var rowIndex = 1;
                    var emptyValues = new List<string>(columnNames.Count);
                    var propertyHandler = AppHost.Current.PluginProvider.Get<IEnumerable<IPropertyHandler>>().FirstOrDefault(p => p.GetType().FullName == "WelleNo.Plugin.DataBinding.ControlPropertyBinding");
                    while (true)
                    {
                        var model = (T)Activator.CreateInstance(typeof(T));
                        var row = sheet.Rows[rowIndex];
                        for (int i = 0; i < columnNames.Count; i++)
                        {
                            var value = row[i].DisplayText;
                            if (!string.IsNullOrEmpty(value))
                            {
                                // In index mode, the column number is looked up as text; if no key
                                // equals it, the first key starting with those digits is used, so
                                // column 1 with keys "12" and "Name" takes the "12" property.
                                // Otherwise the header text must match a key exactly.
                                var prop = indexMode ? (props.ContainsKey(i.ToString(System.Globalization.CultureInfo.InvariantCulture)) ? props[i.ToString(System.Globalization.CultureInfo.InvariantCulture)] : props.FirstOrDefault(p => p.Key.StartsWith(i.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal)).Value)
                                    : (props.ContainsKey(columnNames[i]) ? props[columnNames[i]] : null);
                                if (prop != null)
                                {
                                    if (prop.ConverterClass != null)
                                    {
                                        var converter = converters.FirstOrDefault(p => p.GetType() == prop.ConverterClass);
                                        if (converter != null)
                                        {
                                            value = converter.Convert(value, prop.PropertyInfo.PropertyType, null, CultureInfo)?.ToString();
                                        }
                                    }
                                    propertyHandler.SetProperty(model, new Plugin.Models.ControlProperty
                                    {
                                        Property = prop.PropertyInfo.Name,
                                        Value = value
                                    });
                                    // Only values that reached a property are collected, and those
                                    // are non-empty unless a converter returned null or empty
                                    // text.
                                    emptyValues.Add(value);
                                }
                            }
                        }

                        // All is true for an empty list, so reading stops at the first row where
                        // no cell fed a property; a row whose only text lies in an unmapped column
                        // also ends the read.
                        if (emptyValues.All(p => string.IsNullOrEmpty(p)))
                        {
                            break;
                        }

                        datas.Add(model);
                        emptyValues.Clear();
                        rowIndex++;
                    }
                    Options?.DocumentProcessed?.Invoke(workbook, new DocumentProcessEventArgs()
                    {
                        CurrentState = DocumentProcessorType.Write,
                        Source = datas
                    });
                    workbook.Dispose();
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }

                return datas;
            });
        }

        /// <summary>
        /// Reads every worksheet into a DataTable named after the sheet. Its string columns come
        /// from row 0, renamed through the "ExcelDynamicHeader" map, and rows are read until one
        /// has only empty cells.
        /// </summary>
        public Task<IReadOnlyList<T>> ReadToDataTableAsync(string file)
        {
            return Task.Run<IReadOnlyList<T>>(() =>
            {
                var tables = new List<T>();
                var workbook = new DevExpress.Spreadsheet.Workbook();
                try
                {
                    workbook.LoadDocument(file);
                    var dynamicHeader = GetDynamicHeaderMap();
                    foreach (var sheet in workbook.Worksheets)
                    {
                        var columnNames = GetColumnNames(sheet.Columns);
                        for (int i = 0; i < columnNames.Count; i++)
                        {
                            if (dynamicHeader != null && dynamicHeader.TryGetValue(columnNames[i], out var newHader))
                            {
                                columnNames[i] = newHader;
                            }
                        }

                        var dt = new DataTable(sheet.Name);
                        // Duplicate header names make Columns.Add throw, which ends the read with
                        // only the tables already finished.
                        columnNames.ForEach(p => dt.Columns.Add(p, typeof(string)));
                        // BeginLoadData suspends notifications, index maintenance and constraints
                        // while rows are added; EndLoadData restores them.
                        dt.BeginLoadData();
                        var rowIndex = 1;
                        var emptyValues = new List<string>(columnNames.Count);
                        while (true)
                        {
                            var newRow = dt.NewRow();
                            var row = sheet.Rows[rowIndex];
                            for (int i = 0; i < columnNames.Count; i++)
                            {
                                // DisplayText is the cell's formatted text, so dates and numbers
                                // arrive as shown in the sheet.
                                var value = row[i].DisplayText;
                                newRow[columnNames[i]] = value;
                                emptyValues.Add(value);
                            }

                            // The row that ends the loop is created but not added to the table.
                            if (emptyValues.All(p => string.IsNullOrEmpty(p)))
                            {
                                break;
                            }

                            dt.Rows.Add(newRow);
                            emptyValues.Clear();
                            rowIndex++;
                        }
                        dt.EndLoadData();
                        // The dynamic cast converts at run time, which succeeds for the types
                        // ReadAsync routes here, those a DataTable can be assigned to.
                        tables.Add((T)(dynamic)dt);
                    }
                }
                catch (Exception ex)
                {
                    log?.Error(ex);
                }
                finally
                {
                    workbook.Dispose();
                }

                // Handlers get the list of tables read, which is shorter when a sheet failed.
                Options?.DocumentProcessed?.Invoke(workbook,
                    new DocumentProcessEventArgs
                    {
                        CurrentState = DocumentProcessorType.Read,
                        Source = tables
                    });
                return tables;
            });
        }

        /// <summary>
        /// Reads header texts from row 0 of successive columns and stops at the first empty one, so
        /// headers Id, Name, an empty cell and Note yield [Id, Name].
        /// </summary>
        private static List<string> GetColumnNames(DevExpress.Spreadsheet.ColumnCollection columnCollection)
        {
            var columnNames = new List<string>();
            int i = 0;
            while (true)
            {
                var columnName = columnCollection[i][0].DisplayText;
                if (string.IsNullOrEmpty(columnName))
                {
                    break;
                }

                columnNames.Add(columnName);
                i++;
            }

            return columnNames;
        }

        /// <summary>
        /// Adds Data to an existing file. When the file does not exist, it removes the order-column
        /// and summary options from the shared Options before a normal write, so those stay off on
        /// this instance afterwards too; attributes on the model type can still add them.
        /// </summary>
        public override Task<bool> AppendAsync(string fileFullPath)
        {
            if (!File.Exists(fileFullPath))
            {
                Options.Options.Remove("ExcelAutoGeneritorOrderColumn");
                Options.Options.Remove("ExcelTotalSummary");
                return WriteAsync(fileFullPath);
            }

            if (Data is null)
            {
                throw new InvalidOperationException("未填充导出的数据");
            }

            // Same "CellBorder" parsing as in WriteAsync, including byte.Parse throwing before any
            // task starts.
            if (Options.Options.TryGetValue("CellBorder", out string cellBorder))
            {
                var borderColor = cellBorder?.Split(',').Select(p => byte.Parse(p)).ToArray() ?? Array.Empty<byte>();
                CellBorder = borderColor.Length == 3 ? new CellBorderAttribute(borderColor[0], borderColor[1], borderColor[2]) : new CellBorderAttribute();
            }

            // Same dispatch as WriteAsync, but with append set, so each path loads fileFullPath
            // and continues below its existing rows instead of writing a header.
            if (typeof(IEnumerable).IsAssignableFrom(typeof(T)))
            {
                return EnumerableOutputAsync(fileFullPath, true);
            }

            if (typeof(DataTable).IsAssignableFrom(typeof(T)))
            {
                return DataTableOutputAsync(fileFullPath, true);
            }

            return ModelOutputAsync(fileFullPath, true);
        }
    }
}
