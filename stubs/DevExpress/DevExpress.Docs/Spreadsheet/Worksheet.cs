// Stand-in for DevExpress.Spreadsheet.Worksheet, its cell, row, column and range collections and the DataTableExporter
// (DevExpress Document Server): cells, merges, sizes and frozen panes kept in memory; sizes are in points.
// A loaded sheet keeps its NPOI sheet, and inserted rows and columns shift that too.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Spreadsheet.Charts;
using NPOI.SS.UserModel;

namespace DevExpress.Spreadsheet
{
    public class Worksheet
    {
        /// <summary>
        /// Heights and widths in this stub are always in points. DevExpress measures them in
        /// Workbook.Unit, which defaults to document units (1/300 inch), and the stub has no Unit
        /// property to change that.
        /// </summary>
        internal const double DefaultRowHeight = 15, DefaultColumnWidth = 48, PointsPerCharacter = 5.25;
        internal Dictionary<(int Row, int Column), CellData> CellData = new Dictionary<(int, int), CellData>();
        internal Dictionary<int, double> RowHeights = new Dictionary<int, double>();
        internal Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal List<CellArea> Merges = new List<CellArea>();
        internal int FrozenRows, FrozenColumns;
        /// <summary>The sheet of the workbook's kept NPOI workbook that this one was loaded from (or written to).</summary>
        internal ISheet Source;
        private string name;

        internal Worksheet(Workbook workbook)
        {
            Workbook = workbook;
            Cells = new CellCollection(this);
            Range = new RangeProvider(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Pictures = new PictureCollection(this);
            Charts = new ChartCollection(this);
        }

        public Workbook Workbook { get; }

        /// <summary>Sheet names are unique in a workbook (ignoring case); a taken name throws.</summary>
        public string Name
        {
            get => name;
            // Only a duplicate name is refused here. A name longer than 31 characters, or one
            // holding characters such as : / ? * [ ], is accepted by this stub, whereas DevExpress
            // rejects it.
            set
            {
                if (Workbook.Worksheets.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException($"The worksheet name \"{value}\" is already taken.");
                }
                name = value;
            }
        }

        public int Index => Workbook.Worksheets.IndexOf(this);

        public CellCollection Cells { get; }

        public RangeProvider Range { get; }

        public RowCollection Rows { get; }

        public ColumnCollection Columns { get; }

        public PictureCollection Pictures { get; }

        public ChartCollection Charts { get; }

        public Cell this[int rowIndex, int columnIndex] => new Cell(this, rowIndex, columnIndex);

        public CellRange this[string reference] => Range[reference];

        /// <summary>Freezes the rows 0 to rowOffset.</summary>
        public void FreezeRows(int rowOffset) => FrozenRows = rowOffset + 1;

        /// <summary>Freezes the columns 0 to columnOffset.</summary>
        public void FreezeColumns(int columnOffset) => FrozenColumns = columnOffset + 1;

        /// <summary>The used range, from A1 to the last row and column holding a value.</summary>
        public CellRange GetDataRange() => Cells.CurrentRegion;

        /// <summary>An empty table with a column per range column; with headers, row 0 names the columns.</summary>
        public DataTable CreateDataTable(CellRange range, bool rangeHasHeaders, bool allColumnsAsString = false)
        {
            var table = new DataTable(Name);
            for (int c = range.LeftColumnIndex; c <= range.RightColumnIndex; c++)
            {
                var header = rangeHasHeaders ? this[range.TopRowIndex, c].DisplayText : "";
                // Without allColumnsAsString, each column is typed object in this stub. DevExpress
                // instead takes each column's type from the cell values in the first data row of
                // the range.
                table.Columns.Add(string.IsNullOrEmpty(header) ? "Column" + (c - range.LeftColumnIndex + 1) : header, allColumnsAsString ? typeof(string) : typeof(object));
            }
            return table;
        }

        /// <summary>An exporter that fills the table with the range's rows below the header.</summary>
        public Export.DataTableExporter CreateDataTableExporter(CellRange range, DataTable dataTable, bool rangeHasHeaders) =>
            new Export.DataTableExporter(this, range, dataTable, rangeHasHeaders);

        internal CellValue GetValue(int row, int column) => CellData.TryGetValue((row, column), out var data) ? data.Value : CellValue.Empty;

        internal CellData Data(int row, int column)
        {
            if (!CellData.TryGetValue((row, column), out var data))
            {
                CellData[(row, column)] = data = new CellData();
            }
            return data;
        }

        internal IEnumerable<(int Row, int Column)> UsedKeys => CellData.Where(p => !p.Value.Value.IsEmpty).Select(p => p.Key);

        internal double RowHeight(int row) => RowHeights.TryGetValue(row, out var h) ? h : DefaultRowHeight;

        internal double ColumnWidth(int column) => ColumnWidths.TryGetValue(column, out var w) ? w : DefaultColumnWidth;

        /// <summary>Moves everything at or after index one row (or column) further.</summary>
        internal void Shift(int index, bool rows)
        {
            int Move(int i) => i >= index ? i + 1 : i;
            if (Source != null && rows && index <= Source.LastRowNum)
            {
                Source.ShiftRows(index, Source.LastRowNum, 1);
            }
            else if (Source != null && !rows)
            {
                // NPOI shifts the columns of an .xlsx sheet (formulas too); an .xls sheet's cells are copied one by one.
                var sheetRows = Enumerable.Range(0, Source.LastRowNum + 1).Select(Source.GetRow).Where(r => r != null).ToList();
                var lastColumn = sheetRows.Select(r => r.LastCellNum - 1).DefaultIfEmpty(-1).Max();
                if (Source is NPOI.XSSF.UserModel.XSSFSheet xssf && index <= lastColumn)
                {
                    xssf.ShiftColumns(index, lastColumn, 1);
                }
                else
                {
                    foreach (var row in sheetRows)
                    {
                        for (int c = row.LastCellNum - 1; c >= index; c--)
                        {
                            if (row.GetCell(c) is ICell cell)
                            {
                                NPOI.SS.Util.CellUtil.CopyCell(row, c, c + 1);
                                row.RemoveCell(cell);
                            }
                        }
                    }
                }
            }
            CellData = CellData.ToDictionary(p => rows ? (Move(p.Key.Row), p.Key.Column) : (p.Key.Row, Move(p.Key.Column)), p => p.Value);
            if (rows)
            {
                RowHeights = RowHeights.ToDictionary(p => Move(p.Key), p => p.Value);
            }
            else
            {
                ColumnWidths = ColumnWidths.ToDictionary(p => Move(p.Key), p => p.Value);
            }
            Merges = Merges.Select(m => rows
                ? new CellArea(Move(m.Top), m.Left, m.Bottom >= index ? m.Bottom + 1 : m.Bottom, m.Right)
                : new CellArea(m.Top, Move(m.Left), m.Bottom, m.Right >= index ? m.Right + 1 : m.Right)).ToList();
            foreach (var anchored in Pictures.Cast<Anchored>().Concat(Charts))
            {
                if (rows)
                {
                    anchored.Row = Move(anchored.Row);
                }
                else
                {
                    anchored.Column = Move(anchored.Column);
                }
            }
        }
    }

    /// <summary>A rectangle of cell indexes, ends included.</summary>
    internal struct CellArea
    {
        public CellArea(int top, int left, int bottom, int right)
        {
            Top = Math.Min(top, bottom);
            Bottom = Math.Max(top, bottom);
            Left = Math.Min(left, right);
            Right = Math.Max(left, right);
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }

        public bool Contains(int row, int column) => row >= Top && row <= Bottom && column >= Left && column <= Right;

        public bool Overlaps(CellArea other) => other.Top <= Bottom && other.Bottom >= Top && other.Left <= Right && other.Right >= Left;
    }

    internal class CellData
    {
        public CellValue Value = CellValue.Empty;
        public CellFormat Format = new CellFormat();
        /// <summary>The value and format key the kept NPOI cell holds (as loaded or last written); null where it holds none.</summary>
        public CellValue Kept;
        public string KeptFormat;
    }

    /// <summary>The whole sheet as a range, with cell lookups by index or by A1 reference.</summary>
    public class CellCollection : CellRange
    {
        internal CellCollection(Worksheet worksheet) : base(worksheet, new CellArea(0, 0, 1048575, 16383))
        {
        }

        public Cell this[int rowIndex, int columnIndex] => new Cell(Worksheet, rowIndex, columnIndex);

        public Cell this[string reference]
        {
            get
            {
                var (row, column) = CellReference.Parse(reference);
                return new Cell(Worksheet, row, column);
            }
        }

        /// <summary>From A1 to the last row and column that hold a value (A1 alone on an empty sheet).</summary>
        public CellRange CurrentRegion
        {
            get
            {
                var used = Worksheet.UsedKeys.ToList();
                return new CellRange(Worksheet, new CellArea(0, 0, used.Count == 0 ? 0 : used.Max(k => k.Row), used.Count == 0 ? 0 : used.Max(k => k.Column)));
            }
        }
    }

    public class RangeProvider
    {
        private readonly Worksheet worksheet;

        internal RangeProvider(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        /// <summary>A range from a reference such as "A1:D1" or "B3".</summary>
        public CellRange this[string reference]
        {
            get
            {
                var ends = reference.Substring(reference.LastIndexOf('!') + 1).Split(':');
                var (top, left) = CellReference.Parse(ends[0]);
                var (bottom, right) = CellReference.Parse(ends[ends.Length - 1]);
                return new CellRange(worksheet, new CellArea(top, left, bottom, right));
            }
        }
    }

    public class RowCollection
    {
        private readonly Worksheet worksheet;

        internal RowCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Row this[int index] => new Row(worksheet, index);

        public void Insert(int index) => worksheet.Shift(index, true);

        public int LastUsedIndex => worksheet.UsedKeys.Select(k => k.Row).DefaultIfEmpty(0).Max();
    }

    public class Row
    {
        private readonly Worksheet worksheet;

        internal Row(Worksheet worksheet, int index)
        {
            this.worksheet = worksheet;
            Index = index;
        }

        public int Index { get; }

        public double RowHeight
        {
            get => worksheet.RowHeight(Index);
            set => worksheet.RowHeights[Index] = value;
        }

        public Cell this[int columnIndex] => new Cell(worksheet, Index, columnIndex);
    }

    public class ColumnCollection
    {
        private readonly Worksheet worksheet;

        internal ColumnCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Column this[int index] => new Column(worksheet, index);

        public void Insert(int index) => worksheet.Shift(index, false);

        public int LastUsedIndex => worksheet.UsedKeys.Select(k => k.Column).DefaultIfEmpty(0).Max();

        /// <summary>
        /// Sets each column to the width of its longest text, estimated from the character count
        /// (wide East Asian characters count twice) and the font size.
        /// </summary>
        public void AutoFit(int first, int last)
        {
            for (int c = first; c <= last; c++)
            {
                var widths = worksheet.CellData
                    .Where(p => p.Key.Column == c && !p.Value.Value.IsEmpty && !worksheet.Merges.Any(m => m.Left != m.Right && m.Contains(p.Key.Row, c)))
                    .Select(p => (p.Value.Value.DisplayText.Sum(ch => ch >= 0x2E80 ? 2 : 1) + 1) * Worksheet.PointsPerCharacter * p.Value.Format.FontSize / 11)
                    .ToList();
                if (widths.Count > 0)
                {
                    worksheet.ColumnWidths[c] = widths.Max();
                }
            }
        }
    }

    public class Column
    {
        private readonly Worksheet worksheet;

        internal Column(Worksheet worksheet, int index)
        {
            this.worksheet = worksheet;
            Index = index;
        }

        public int Index { get; }

        public double ColumnWidth
        {
            get => worksheet.ColumnWidth(Index);
            set => worksheet.ColumnWidths[Index] = value;
        }

        public Cell this[int rowIndex] => new Cell(worksheet, rowIndex, Index);
    }

    internal static class CellReference
    {
        public static string ColumnName(int column)
        {
            var name = "";
            for (column++; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }

        public static string Name(int row, int column) => ColumnName(column) + (row + 1);

        /// <summary>"B3" or "$B$3" to the 0-based (row, column) pair.</summary>
        public static (int Row, int Column) Parse(string reference)
        {
            var text = reference.Replace("$", "").Trim().ToUpperInvariant();
            int column = 0, i = 0;
            for (; i < text.Length && char.IsLetter(text[i]); i++)
            {
                column = column * 26 + (text[i] - 'A' + 1);
            }
            if (i == 0 || i == text.Length || !int.TryParse(text.Substring(i), out var row))
            {
                throw new ArgumentException($"\"{reference}\" is not a cell reference.");
            }
            return (row - 1, column - 1);
        }
    }
}

namespace DevExpress.Spreadsheet.Export
{
    public class DataTableExporter
    {
        private readonly Worksheet sheet;
        private readonly CellRange range;
        private readonly DataTable table;
        private readonly bool rangeHasHeaders;

        internal DataTableExporter(Worksheet sheet, CellRange range, DataTable table, bool rangeHasHeaders)
        {
            this.sheet = sheet;
            this.range = range;
            this.table = table;
            this.rangeHasHeaders = rangeHasHeaders;
        }

        /// <summary>Adds a row per range row; string columns take the cells' display text.</summary>
        public void Export()
        {
            for (int r = range.TopRowIndex + (rangeHasHeaders ? 1 : 0); r <= range.BottomRowIndex; r++)
            {
                table.Rows.Add(Enumerable.Range(range.LeftColumnIndex, range.ColumnCount).Select(c => table.Columns[c - range.LeftColumnIndex].DataType == typeof(string)
                    ? sheet.GetValue(r, c).DisplayText : sheet.GetValue(r, c).Raw ?? DBNull.Value).ToArray());
            }
        }
    }
}
