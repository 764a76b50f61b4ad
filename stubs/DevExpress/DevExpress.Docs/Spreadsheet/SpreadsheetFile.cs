// Part of the stand-in for the DevExpress Spreadsheet document server: reads and writes the in-memory
// workbook as .xlsx/.xls through NPOI, and as .csv (first sheet, UTF-8) by hand. A loaded .xlsx/.xls saved
// in its own format is written into: only the cells, sizes, merges, panes, pictures and charts the code
// changed or added are set, so formulas, dates, number formats, pictures and charts of the file stay.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet.Charts;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Charts;

namespace DevExpress.Spreadsheet
{
    internal static class SpreadsheetFile
    {
        public static void Save(Workbook workbook, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Csv)
            {
                File.WriteAllText(fileName, ToCsv(workbook.Worksheets[0]), new UTF8Encoding(false));
                return;
            }

            // The loaded workbook is written into when saved in its own format; otherwise a new one is built.
            var kept = format == DocumentFormat.Xls ? workbook.Book is HSSFWorkbook : workbook.Book is XSSFWorkbook;
            var book = kept ? workbook.Book : format == DocumentFormat.Xls ? new HSSFWorkbook() : (IWorkbook)new XSSFWorkbook();
            for (int i = book.NumberOfSheets - 1; i >= 0; i--)
            {
                if (!workbook.Worksheets.Any(s => s.Source == book.GetSheetAt(i)))
                {
                    book.RemoveSheetAt(i);
                }
            }
            var styles = new Dictionary<string, ICellStyle>();
            var defaultKey = new CellFormat().Key;
            foreach (var sheet in workbook.Worksheets)
            {
                var target = kept && sheet.Source != null ? sheet.Source : book.CreateSheet(sheet.Name);
                if (kept)
                {
                    sheet.Source = target;
                    book.SetSheetName(book.GetSheetIndex(target), sheet.Name);
                    book.SetSheetOrder(sheet.Name, sheet.Index);
                    // Formulas over written cells are computed again when the file is opened.
                    target.ForceFormulaRecalculation = true;
                }
                foreach (var pair in sheet.CellData.OrderBy(p => p.Key.Row).ThenBy(p => p.Key.Column))
                {
                    // A cell the kept file holds as it was loaded (or last written) is left as it is.
                    var data = pair.Value;
                    var inFile = kept && data.Kept != null;
                    var newValue = inFile ? !Equals(data.Value.Raw, data.Kept.Raw) : !data.Value.IsEmpty;
                    var newFormat = data.Format.Key != (inFile ? data.KeptFormat : defaultKey);
                    if (!newValue && !newFormat)
                    {
                        continue;
                    }
                    var row = target.GetRow(pair.Key.Row) ?? target.CreateRow(pair.Key.Row);
                    var cell = row.GetCell(pair.Key.Column) ?? row.CreateCell(pair.Key.Column);
                    if (newValue)
                    {
                        cell.SetBlank();
                        switch (data.Value.Raw)
                        {
                            case double d:
                                cell.SetCellValue(d);
                                break;
                            case bool b:
                                cell.SetCellValue(b);
                                break;
                            case string s:
                                cell.SetCellValue(s);
                                break;
                        }
                    }
                    if (newFormat)
                    {
                        // A cell of the file keeps its number format: the new style starts from its own.
                        var basis = inFile ? cell.CellStyle : null;
                        var key = data.Format.Key + "|" + basis?.Index;
                        if (!styles.TryGetValue(key, out var style))
                        {
                            styles[key] = style = CreateStyle(book, data.Format, basis);
                        }
                        cell.CellStyle = style;
                    }
                    if (kept)
                    {
                        data.Kept = data.Value;
                        data.KeptFormat = data.Format.Key;
                    }
                }
                foreach (var height in sheet.RowHeights)
                {
                    var row = target.GetRow(height.Key) ?? target.CreateRow(height.Key);
                    if (Math.Abs(row.HeightInPoints - height.Value) > 0.01)
                    {
                        row.HeightInPoints = (float)height.Value;
                    }
                }
                foreach (var width in sheet.ColumnWidths)
                {
                    var units = (int)Math.Min(255 * 256, width.Value / Worksheet.PointsPerCharacter * 256);
                    if (Math.Abs(target.GetColumnWidth(width.Key) - units) >= 1)
                    {
                        target.SetColumnWidth(width.Key, units);
                    }
                }
                var merges = sheet.Merges.Where(m => m.Top != m.Bottom || m.Left != m.Right).ToList();
                for (int i = target.NumMergedRegions - 1; i >= 0; i--)
                {
                    var merge = target.GetMergedRegion(i);
                    if (!merges.Remove(new CellArea(merge.FirstRow, merge.FirstColumn, merge.LastRow, merge.LastColumn)))
                    {
                        target.RemoveMergedRegion(i);
                    }
                }
                foreach (var merge in merges)
                {
                    target.AddMergedRegion(new CellRangeAddress(merge.Top, merge.Bottom, merge.Left, merge.Right));
                }
                var pane = target.PaneInformation;
                var frozen = pane != null && pane.IsFreezePane() ? (pane.HorizontalSplitPosition, pane.VerticalSplitPosition) : (0, 0);
                if (frozen != (sheet.FrozenRows, sheet.FrozenColumns))
                {
                    target.CreateFreezePane(sheet.FrozenColumns, sheet.FrozenRows);
                }
                var pictures = sheet.Pictures.Where(p => !kept || !p.Kept).ToList();
                var charts = sheet.Charts.Where(c => !kept || !c.Kept).ToList();
                if (pictures.Count > 0 || charts.Count > 0)
                {
                    var drawing = target.DrawingPatriarch ?? target.CreateDrawingPatriarch();
                    foreach (var picture in pictures)
                    {
                        var anchor = book.GetCreationHelper().CreateClientAnchor();
                        anchor.Col1 = picture.Column;
                        anchor.Row1 = picture.Row;
                        var index = book.AddPicture(picture.Data, PictureTypeOf(picture.Data));
                        drawing.CreatePicture(anchor, index).Resize(picture.Width / picture.NaturalWidth, picture.Height / picture.NaturalHeight);
                        picture.Kept |= kept;
                    }
                    foreach (var chart in charts)
                    {
                        WriteChart((XSSFSheet)(target as XSSFSheet ?? throw new NotSupportedException("NPOI writes charts to .xlsx files only, not to .xls.")), (XSSFDrawing)drawing, chart);
                        chart.Kept |= kept;
                    }
                }
            }

            using (var stream = File.Create(fileName))
            {
                book.Write(stream);
            }
        }

        private static void WriteChart(XSSFSheet sheet, XSSFDrawing drawing, Chart chart)
        {
            var bottomRight = chart.BottomRightCell;
            var target = (XSSFChart)drawing.CreateChart(drawing.CreateAnchor(0, 0, 0, 0, chart.Column, chart.Row, bottomRight.ColumnIndex, bottomRight.RowIndex));
            var data = new XSSFColumnChartData<string, double>();
            foreach (var series in chart.Series)
            {
                var a = series.Arguments.Area;
                var v = series.Values.Area;
                var item = data.AddSeries(DataSources.FromStringCellRange(sheet, new CellRangeAddress(a.Top, a.Bottom, a.Left, a.Right)),
                    DataSources.FromNumericCellRange(sheet, new CellRangeAddress(v.Top, v.Bottom, v.Left, v.Right)));
                if (series.SeriesName.Text != null)
                {
                    item.SetTitle(series.SeriesName.Text);
                }
            }
            if (chart.Title.Text != null)
            {
                target.SetTitle(chart.Title.Text);
            }
            target.Plot(data, target.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom), target.ChartAxisFactory.CreateValueAxis(AxisPosition.Left));
        }

        private static PictureType PictureTypeOf(byte[] data)
        {
            switch (SixLabors.ImageSharp.Image.DetectFormat(data)?.Name.ToUpperInvariant())
            {
                case "PNG": return PictureType.PNG;
                case "JPEG": return PictureType.JPEG;
                case "GIF": return PictureType.GIF;
                case "BMP": return PictureType.BMP;
                default: throw new NotSupportedException("The spreadsheet stand-in embeds PNG, JPEG, GIF and BMP pictures only.");
            }
        }

        private static ICellStyle CreateStyle(IWorkbook book, CellFormat format, ICellStyle basis)
        {
            var style = book.CreateCellStyle();
            if (basis != null)
            {
                style.CloneStyleFrom(basis);
            }
            style.Alignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), format.Horizontal == SpreadsheetHorizontalAlignment.CenterContinuous ? "CenterSelection" : format.Horizontal.ToString());
            style.VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), format.Vertical.ToString());
            var font = book.CreateFont();
            font.IsBold = format.Bold;
            font.IsItalic = format.Italic;
            font.FontName = format.FontName;
            font.FontHeightInPoints = format.FontSize;
            var borders = format.BorderStyles.Select(s => s == BorderLineStyle.Thin ? BorderStyle.Thin : BorderStyle.None).ToArray();
            style.BorderLeft = borders[0];
            style.BorderTop = borders[1];
            style.BorderRight = borders[2];
            style.BorderBottom = borders[3];
            if (style is XSSFCellStyle xssf)
            {
                if (!format.FontColor.IsEmpty)
                {
                    ((XSSFFont)font).SetColor(Rgb(format.FontColor));
                }
                if (!format.BackgroundColor.IsEmpty)
                {
                    xssf.SetFillForegroundColor(Rgb(format.BackgroundColor));
                    xssf.FillPattern = FillPattern.SolidForeground;
                }
                var sides = new[] { NPOI.XSSF.UserModel.Extensions.BorderSide.LEFT, NPOI.XSSF.UserModel.Extensions.BorderSide.TOP, NPOI.XSSF.UserModel.Extensions.BorderSide.RIGHT, NPOI.XSSF.UserModel.Extensions.BorderSide.BOTTOM };
                for (int i = 0; i < 4; i++)
                {
                    if (!format.BorderColors[i].IsEmpty)
                    {
                        xssf.SetBorderColor(sides[i], Rgb(format.BorderColors[i]));
                    }
                }
            }
            else
            {
                var palette = ((HSSFWorkbook)book).GetCustomPalette();
                short Index(Color c) => palette.FindSimilarColor(c.R, c.G, c.B).Indexed;
                if (!format.FontColor.IsEmpty)
                {
                    font.Color = Index(format.FontColor);
                }
                if (!format.BackgroundColor.IsEmpty)
                {
                    style.FillForegroundColor = Index(format.BackgroundColor);
                    style.FillPattern = FillPattern.SolidForeground;
                }
                var c = format.BorderColors;
                style.LeftBorderColor = c[0].IsEmpty ? style.LeftBorderColor : Index(c[0]);
                style.TopBorderColor = c[1].IsEmpty ? style.TopBorderColor : Index(c[1]);
                style.RightBorderColor = c[2].IsEmpty ? style.RightBorderColor : Index(c[2]);
                style.BottomBorderColor = c[3].IsEmpty ? style.BottomBorderColor : Index(c[3]);
            }
            style.SetFont(font);
            return style;
        }

        private static XSSFColor Rgb(Color color) => new XSSFColor(new[] { color.R, color.G, color.B });

        public static void Load(Workbook workbook, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Csv)
            {
                var sheet = workbook.Worksheets.Add(Path.GetFileNameWithoutExtension(fileName));
                var rows = ParseCsv(File.ReadAllText(fileName, Encoding.Default));
                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < rows[r].Count; c++)
                    {
                        // Every field is stored as text, even one that looks like a number or a
                        // boolean, whereas DevExpress CSV import detects value types. Saving such
                        // a sheet to .xlsx therefore writes text cells.
                        sheet[r, c].Value = rows[r][c];
                    }
                }
                return;
            }

            IWorkbook book;
            using (var stream = File.OpenRead(fileName))
            {
                book = WorkbookFactory.Create(stream);
            }
            workbook.Book = book;
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                var source = book.GetSheetAt(i);
                var sheet = workbook.Worksheets.Add(source.SheetName);
                sheet.Source = source;
                var lastColumn = 0;
                for (int r = source.FirstRowNum; r <= source.LastRowNum; r++)
                {
                    var row = source.GetRow(r);
                    if (row == null)
                    {
                        continue;
                    }
                    if (row.IsFormatted || row.HeightInPoints != source.DefaultRowHeightInPoints)
                    {
                        sheet.RowHeights[r] = row.HeightInPoints;
                    }
                    foreach (var cell in row.Cells)
                    {
                        // A formula cell yields only its cached result, whereas DevExpress keeps
                        // the formula itself. The formula survives only in a kept file saved in
                        // its own format. In a new workbook, the value is written where the
                        // formula was.
                        var value = ValueOf(cell, cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType);
                        if (value.IsEmpty && cell.CellStyle.Index == 0)
                        {
                            continue;
                        }
                        var data = sheet.Data(cell.RowIndex, cell.ColumnIndex);
                        data.Value = value;
                        ReadFormat(book, cell.CellStyle, data.Format);
                        data.Kept = value;
                        data.KeptFormat = data.Format.Key;
                        lastColumn = Math.Max(lastColumn, cell.ColumnIndex);
                    }
                }
                for (int c = 0; c <= lastColumn; c++)
                {
                    sheet.ColumnWidths[c] = source.GetColumnWidth(c) / 256.0 * Worksheet.PointsPerCharacter;
                }
                foreach (var merge in source.MergedRegions)
                {
                    sheet.Merges.Add(new CellArea(merge.FirstRow, merge.FirstColumn, merge.LastRow, merge.LastColumn));
                }
                var pane = source.PaneInformation;
                if (pane != null && pane.IsFreezePane())
                {
                    sheet.FrozenRows = pane.HorizontalSplitPosition;
                    sheet.FrozenColumns = pane.VerticalSplitPosition;
                }
            }
        }

        private static CellValue ValueOf(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric:
                    // A date-formatted number becomes text in the current culture, whereas
                    // DevExpress keeps it as a date value. A kept file leaves that cell alone
                    // unless its value is changed.
                    return DateUtil.IsCellDateFormatted(cell) ? (CellValue)cell.DateCellValue?.ToString(CultureInfo.CurrentCulture) : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return CellValue.Empty;
            }
        }

        private static void ReadFormat(IWorkbook book, ICellStyle style, CellFormat format)
        {
            format.Horizontal = style.Alignment == HorizontalAlignment.CenterSelection ? SpreadsheetHorizontalAlignment.CenterContinuous
                : (SpreadsheetHorizontalAlignment)Enum.Parse(typeof(SpreadsheetHorizontalAlignment), style.Alignment.ToString());
            format.Vertical = (SpreadsheetVerticalAlignment)Enum.Parse(typeof(SpreadsheetVerticalAlignment), style.VerticalAlignment.ToString());
            var font = style.GetFont(book);
            format.Bold = font.IsBold;
            format.Italic = font.IsItalic;
            format.FontName = font.FontName;
            format.FontSize = font.FontHeightInPoints;
            var borders = new[] { style.BorderLeft, style.BorderTop, style.BorderRight, style.BorderBottom };
            for (int i = 0; i < 4; i++)
            {
                // Every style other than None is read as Thin. So a dashed or thick border becomes
                // thin when the cell's format is written again or the workbook is saved in another
                // format.
                format.BorderStyles[i] = borders[i] == BorderStyle.None ? BorderLineStyle.None : BorderLineStyle.Thin;
            }
            // Colors are read from .xlsx styles only. A loaded .xls leaves the font, fill and
            // border colors empty, so saving it as .xlsx drops them.
            if (style is XSSFCellStyle xssf)
            {
                Color ToColor(XSSFColor c) => c?.RGB is byte[] rgb && rgb.Length >= 3 ? Color.FromArgb(rgb[rgb.Length - 3], rgb[rgb.Length - 2], rgb[rgb.Length - 1]) : Color.Empty;
                format.FontColor = ToColor(((XSSFFont)font).GetXSSFColor());
                if (xssf.FillPattern == FillPattern.SolidForeground)
                {
                    format.BackgroundColor = ToColor(xssf.FillForegroundXSSFColor);
                }
                var sides = new[] { NPOI.XSSF.UserModel.Extensions.BorderSide.LEFT, NPOI.XSSF.UserModel.Extensions.BorderSide.TOP, NPOI.XSSF.UserModel.Extensions.BorderSide.RIGHT, NPOI.XSSF.UserModel.Extensions.BorderSide.BOTTOM };
                for (int i = 0; i < 4; i++)
                {
                    format.BorderColors[i] = ToColor(xssf.GetBorderColor(sides[i]));
                }
            }
        }

        private static string ToCsv(Worksheet sheet)
        {
            var region = sheet.Cells.CurrentRegion;
            var text = new StringBuilder();
            for (int r = 0; r < region.RowCount; r++)
            {
                text.Append(string.Join(",", Enumerable.Range(0, region.ColumnCount).Select(c =>
                {
                    var value = sheet.GetValue(r, c).DisplayText;
                    return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
                }))).Append("\r\n");
            }
            return text.ToString();
        }

        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n')
                {
                    row.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(ch);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
