// Stand-in for DevExpress.Spreadsheet CellRange, Cell, CellValue and the cell formatting objects
// (DevExpress Document Server): views onto the in-memory worksheet.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public enum SpreadsheetHorizontalAlignment
    {
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify,
        CenterContinuous,
        Distributed
    }

    public enum SpreadsheetVerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify,
        Distributed
    }

    /// <summary>
    /// Only None and Thin exist here. The DevExpress BorderLineStyle also has other styles, such as
    /// Medium, Thick, Dashed and Double.
    /// </summary>
    public enum BorderLineStyle
    {
        None,
        Thin
    }

    public class CellRange
    {
        internal readonly CellArea Area;

        internal CellRange(Worksheet worksheet, CellArea area)
        {
            Worksheet = worksheet;
            Area = area;
        }

        public Worksheet Worksheet { get; }

        public int TopRowIndex => Area.Top;

        public int BottomRowIndex => Area.Bottom;

        public int LeftColumnIndex => Area.Left;

        public int RightColumnIndex => Area.Right;

        public int RowCount => Area.Bottom - Area.Top + 1;

        public int ColumnCount => Area.Right - Area.Left + 1;

        /// <summary>Reads the top-left cell; writes every cell not hidden inside a merged area.</summary>
        public CellValue Value
        {
            get => Worksheet.GetValue(Area.Top, Area.Left);
            set
            {
                foreach (var (row, column) in Keys.Where(k => !Worksheet.Merges.Any(m => m.Contains(k.Row, k.Column) && (m.Top, m.Left) != k)))
                {
                    Worksheet.Data(row, column).Value = value ?? CellValue.Empty;
                }
            }
        }

        public Alignment Alignment => new Alignment(this);

        public SpreadsheetFont Font => new SpreadsheetFont(this);

        public Fill Fill => new Fill(this);

        public Borders Borders => new Borders(this);

        /// <summary>The cells of the range that hold a value or a format.</summary>
        public IEnumerable<Cell> ExistingCells => Worksheet.CellData.Keys.Where(k => Area.Contains(k.Row, k.Column))
            .OrderBy(k => k.Row).ThenBy(k => k.Column).Select(k => new Cell(Worksheet, k.Row, k.Column)).ToList();

        /// <summary>Merges the range; the values outside its top-left cell are cleared.</summary>
        public void Merge()
        {
            Worksheet.Merges.RemoveAll(m => m.Overlaps(Area));
            Worksheet.Merges.Add(Area);
            foreach (var key in Worksheet.CellData.Keys.Where(k => Area.Contains(k.Row, k.Column) && k != (Area.Top, Area.Left)))
            {
                Worksheet.CellData[key].Value = CellValue.Empty;
            }
        }

        internal IEnumerable<(int Row, int Column)> Keys
        {
            get
            {
                for (int r = Area.Top; r <= Area.Bottom; r++)
                {
                    for (int c = Area.Left; c <= Area.Right; c++)
                    {
                        yield return (r, c);
                    }
                }
            }
        }

        internal void Format(Action<CellFormat> change)
        {
            foreach (var (row, column) in Keys)
            {
                change(Worksheet.Data(row, column).Format);
            }
        }

        internal CellFormat TopLeftFormat => Worksheet.CellData.TryGetValue((Area.Top, Area.Left), out var data) ? data.Format : new CellFormat();

        public override string ToString() => $"{Worksheet.Name}!{CellReference.Name(Area.Top, Area.Left)}:{CellReference.Name(Area.Bottom, Area.Right)}";
    }

    public class Cell : CellRange
    {
        internal Cell(Worksheet worksheet, int rowIndex, int columnIndex) : base(worksheet, new CellArea(rowIndex, columnIndex, rowIndex, columnIndex))
        {
        }

        public int RowIndex => Area.Top;

        public int ColumnIndex => Area.Left;

        public string DisplayText => Value.DisplayText;

        public override bool Equals(object obj) => obj is Cell cell && cell.Worksheet == Worksheet && cell.RowIndex == RowIndex && cell.ColumnIndex == ColumnIndex;

        public override int GetHashCode() => (RowIndex * 16384) ^ ColumnIndex;

        public static bool operator ==(Cell a, Cell b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(Cell a, Cell b) => !(a == b);

        public override string ToString() => "Cell:" + CellReference.Name(RowIndex, ColumnIndex);
    }

    /// <summary>An empty, text, number or boolean cell value.</summary>
    public class CellValue
    {
        public static readonly CellValue Empty = new CellValue(null);

        internal CellValue(object value)
        {
            Raw = value;
        }

        internal object Raw { get; }

        public bool IsEmpty => Raw is null;

        internal string DisplayText
        {
            get
            {
                switch (Raw)
                {
                    case double d:
                        return d.ToString("G15", CultureInfo.CurrentCulture);
                    case bool b:
                        return b ? "TRUE" : "FALSE";
                    default:
                        return (string)Raw ?? "";
                }
            }
        }

        public override string ToString() => DisplayText;

        /// <summary>
        /// No conversion from DateTime exists here, unlike the DevExpress CellValue, which also
        /// holds date values.
        /// </summary>
        public static implicit operator CellValue(string value) => string.IsNullOrEmpty(value) ? Empty : new CellValue(value);

        public static implicit operator CellValue(int value) => new CellValue((double)value);

        public static implicit operator CellValue(double value) => new CellValue(value);

        public static implicit operator CellValue(decimal value) => new CellValue((double)value);

        public static implicit operator CellValue(bool value) => new CellValue(value);
    }

    internal class CellFormat
    {
        public SpreadsheetHorizontalAlignment Horizontal;
        public SpreadsheetVerticalAlignment Vertical = SpreadsheetVerticalAlignment.Bottom;
        public bool Bold, Italic;
        public string FontName = "Calibri";
        public double FontSize = 11;
        public Color FontColor = Color.Empty, BackgroundColor = Color.Empty;

        /// <summary>Left, top, right, bottom.</summary>
        public BorderLineStyle[] BorderStyles = new BorderLineStyle[4];
        public Color[] BorderColors = new Color[4];

        public string Key => string.Join("|", Horizontal, Vertical, Bold, Italic, FontName, FontSize, FontColor.ToArgb(), BackgroundColor.ToArgb(),
            string.Join(",", BorderStyles), string.Join(",", BorderColors.Select(c => c.ToArgb())));
    }

    public class Alignment
    {
        private readonly CellRange range;

        internal Alignment(CellRange range)
        {
            this.range = range;
        }

        public SpreadsheetHorizontalAlignment Horizontal
        {
            get => range.TopLeftFormat.Horizontal;
            set => range.Format(f => f.Horizontal = value);
        }

        public SpreadsheetVerticalAlignment Vertical
        {
            get => range.TopLeftFormat.Vertical;
            set => range.Format(f => f.Vertical = value);
        }
    }

    public class SpreadsheetFont
    {
        private readonly CellRange range;

        internal SpreadsheetFont(CellRange range)
        {
            this.range = range;
        }

        public bool Bold
        {
            get => range.TopLeftFormat.Bold;
            set => range.Format(f => f.Bold = value);
        }

        public bool Italic
        {
            get => range.TopLeftFormat.Italic;
            set => range.Format(f => f.Italic = value);
        }

        public string Name
        {
            get => range.TopLeftFormat.FontName;
            set => range.Format(f => f.FontName = value);
        }

        public double Size
        {
            get => range.TopLeftFormat.FontSize;
            set => range.Format(f => f.FontSize = value);
        }

        public Color Color
        {
            get => range.TopLeftFormat.FontColor;
            set => range.Format(f => f.FontColor = value);
        }
    }

    public class Fill
    {
        private readonly CellRange range;

        internal Fill(CellRange range)
        {
            this.range = range;
        }

        public Color BackgroundColor
        {
            get => range.TopLeftFormat.BackgroundColor;
            set => range.Format(f => f.BackgroundColor = value);
        }
    }

    public class Borders
    {
        private readonly CellRange range;

        internal Borders(CellRange range)
        {
            this.range = range;
        }

        /// <summary>Draws the outline of the range: each edge cell gets the border on its outer side.</summary>
        public void SetOutsideBorders(Color color, BorderLineStyle style)
        {
            var area = range.Area;
            foreach (var (row, column) in range.Keys)
            {
                var format = range.Worksheet.Data(row, column).Format;
                var sides = new[] { column == area.Left, row == area.Top, column == area.Right, row == area.Bottom };
                for (int i = 0; i < 4; i++)
                {
                    if (sides[i])
                    {
                        format.BorderStyles[i] = style;
                        format.BorderColors[i] = color;
                    }
                }
            }
        }
    }
}
