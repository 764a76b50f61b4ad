// Stand-in for DevExpress.Spreadsheet pictures (PictureCollection, Picture, SpreadsheetImageSource) of the
// DevExpress Document Server: images anchored at a cell, sized in points, written to the file by NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    /// <summary>Something placed on the sheet with its top-left corner at a cell.</summary>
    public abstract class Anchored
    {
        internal Anchored(Worksheet worksheet, int row, int column)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
        }

        internal Worksheet Worksheet { get; }
        internal int Row { get; set; }
        internal int Column { get; set; }
        /// <summary>Written into the workbook's kept NPOI workbook, so a later save leaves it there.</summary>
        internal bool Kept { get; set; }

        internal abstract double WidthInPoints { get; }
        internal abstract double HeightInPoints { get; }

        public Cell TopLeftCell
        {
            get => Worksheet[Row, Column];
            set
            {
                Row = value.RowIndex;
                Column = value.ColumnIndex;
            }
        }

        /// <summary>The cell under the bottom-right corner, found from the column widths and row heights.</summary>
        public Cell BottomRightCell
        {
            get
            {
                int column = Column, row = Row;
                for (var w = WidthInPoints; w > Worksheet.ColumnWidth(column); column++)
                {
                    w -= Worksheet.ColumnWidth(column);
                }
                for (var h = HeightInPoints; h > Worksheet.RowHeight(row); row++)
                {
                    h -= Worksheet.RowHeight(row);
                }
                return Worksheet[row, column];
            }
        }
    }

    public class SpreadsheetImageSource
    {
        private SpreadsheetImageSource(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }

        public static SpreadsheetImageSource FromStream(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                stream.CopyTo(copy);
                return new SpreadsheetImageSource(copy.ToArray());
            }
        }

        /// <summary>A file path or a file URI.</summary>
        public static SpreadsheetImageSource FromFile(string fileName)
        {
            var path = Uri.TryCreate(fileName, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : fileName;
            return new SpreadsheetImageSource(File.ReadAllBytes(path));
        }
    }

    public class Picture : Anchored
    {
        internal Picture(Worksheet worksheet, Cell cell, byte[] data) : base(worksheet, cell.RowIndex, cell.ColumnIndex)
        {
            Data = data;
            // The natural size at 96 dots per inch, in points.
            var info = SixLabors.ImageSharp.Image.Identify(data) ?? throw new ArgumentException("The picture is not an image the stand-in can read.");
            Width = info.Width * 72f / 96;
            Height = info.Height * 72f / 96;
            NaturalWidth = Width;
            NaturalHeight = Height;
        }

        internal byte[] Data { get; }
        internal float NaturalWidth { get; }
        internal float NaturalHeight { get; }

        /// <summary>
        /// Width and Height are in points here. DevExpress gives them in the workbook's measurement
        /// unit, which is not points unless the workbook's unit is set to points.
        /// </summary>
        public float Width { get; set; }

        public float Height { get; set; }

        internal override double WidthInPoints => Width;

        internal override double HeightInPoints => Height;
    }

    public class PictureCollection : IEnumerable<Picture>
    {
        private readonly List<Picture> pictures = new List<Picture>();
        private readonly Worksheet worksheet;

        internal PictureCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Picture AddPicture(SpreadsheetImageSource source, Cell topLeftCell)
        {
            var picture = new Picture(worksheet, topLeftCell, source.Data);
            pictures.Add(picture);
            return picture;
        }

        public Picture AddPicture(string fileName, Cell topLeftCell) => AddPicture(SpreadsheetImageSource.FromFile(fileName), topLeftCell);

        public IEnumerator<Picture> GetEnumerator() => pictures.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
