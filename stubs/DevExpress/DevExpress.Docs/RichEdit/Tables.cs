// Stand-in for DevExpress.XtraRichEdit.API.Native tables (TableCollection, Table, TableRow, TableCell) of the
// DevExpress RichEdit document server: views onto the Open XML tables of the document body.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class TableCollection : IEnumerable<Table>
    {
        private readonly Document document;

        internal TableCollection(Document document)
        {
            this.document = document;
        }

        public IEnumerator<Table> GetEnumerator() => document.Root.Descendants<W.Table>().Select(t => new Table(document, t)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table
    {
        internal Table(Document document, W.Table element)
        {
            Document = document;
            Element = element;
        }

        internal Document Document { get; }
        internal W.Table Element { get; }

        public TableRowCollection Rows => new TableRowCollection(this);

        public DocumentRange Range
        {
            get
            {
                var span = Document.Map.Spans[Element];
                return new DocumentRange(Document, span.Start, span.End);
            }
        }

        /// <summary>
        /// Merges the cells of one column from the first cell's row to the last's: the content of the lower cells
        /// moves into the first one, and Word shows them as one cell.
        /// </summary>
        public void MergeCells(TableCell mergeFrom, TableCell mergeTo)
        {
            // In this stub, cells in different columns throw NotSupportedException. DevExpress
            // RichEdit's MergeCells also merges across columns, and it joins the whole rectangle
            // between the two cells into one cell.
            if (mergeFrom.Index != mergeTo.Index)
            {
                throw new NotSupportedException("The RichEdit stand-in merges the cells of one column only.");
            }
            var first = mergeFrom.Element;
            SetVerticalMerge(first, W.MergedCellValues.Restart);
            for (int row = mergeFrom.Row.Index + 1; row <= mergeTo.Row.Index; row++)
            {
                var cell = Rows[row][mergeFrom.Index].Element;
                SetVerticalMerge(cell, null);
                foreach (var block in cell.ChildElements.Where(e => !(e is W.TableCellProperties)).ToList())
                {
                    block.Remove();
                    first.AppendChild(block);
                }
                cell.AppendChild(new W.Paragraph());
            }
            Document.Changed();
        }

        private static void SetVerticalMerge(W.TableCell cell, W.MergedCellValues? value)
        {
            var properties = cell.TableCellProperties ?? cell.PrependChild(new W.TableCellProperties());
            properties.VerticalMerge = value == null ? new W.VerticalMerge() : new W.VerticalMerge { Val = value.Value };
        }
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        private readonly Table table;

        internal TableRowCollection(Table table)
        {
            this.table = table;
        }

        public int Count => table.Element.Elements<W.TableRow>().Count();

        public TableRow this[int index] => new TableRow(table, table.Element.Elements<W.TableRow>().ElementAt(index));

        /// <summary>Adds an empty row after the given one, with its formatting.</summary>
        public TableRow InsertAfter(int rowIndex)
        {
            var source = this[rowIndex].Element;
            var row = (W.TableRow)source.CloneNode(true);
            foreach (var cell in row.Elements<W.TableCell>())
            {
                cell.TableCellProperties?.RemoveAllChildren<W.VerticalMerge>();
                var paragraph = cell.Elements<W.Paragraph>().FirstOrDefault() ?? new W.Paragraph();
                var format = paragraph.Descendants<W.RunProperties>().FirstOrDefault();
                var properties = paragraph.ParagraphProperties;
                paragraph.RemoveAllChildren();
                if (properties != null)
                {
                    paragraph.AppendChild(properties);
                }
                // The first run's format stays on the paragraph mark, so text put in the new row gets it.
                if (format != null && properties?.ParagraphMarkRunProperties == null)
                {
                    (paragraph.ParagraphProperties ?? paragraph.PrependChild(new W.ParagraphProperties()))
                        .ParagraphMarkRunProperties = new W.ParagraphMarkRunProperties(format.ChildElements.Select(c => c.CloneNode(true)));
                }
                foreach (var block in cell.ChildElements.Where(e => !(e is W.TableCellProperties)).ToList())
                {
                    block.Remove();
                }
                cell.AppendChild(paragraph);
            }
            source.InsertAfterSelf(row);
            table.Document.Changed();
            return new TableRow(table, row);
        }

        public IEnumerator<TableRow> GetEnumerator() => table.Element.Elements<W.TableRow>().Select(r => new TableRow(table, r)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableRow
    {
        internal TableRow(Table table, W.TableRow element)
        {
            Table = table;
            Element = element;
        }

        internal W.TableRow Element { get; }

        public Table Table { get; }

        public int Index => Table.Element.Elements<W.TableRow>().ToList().IndexOf(Element);

        public TableCell this[int column] => new TableCell(this, Element.Elements<W.TableCell>().ElementAt(column));

        public IEnumerable<TableCell> Cells => Element.Elements<W.TableCell>().Select(c => new TableCell(this, c)).ToList();
    }

    public class TableCell
    {
        internal TableCell(TableRow row, W.TableCell element)
        {
            Row = row;
            Element = element;
        }

        internal W.TableCell Element { get; }

        public TableRow Row { get; }

        public Table Table => Row.Table;

        public int Index => Row.Element.Elements<W.TableCell>().ToList().IndexOf(Element);

        /// <summary>The cell's paragraphs, their marks included.</summary>
        public DocumentRange Range
        {
            get
            {
                var span = Table.Document.Map.Spans[Element];
                return new DocumentRange(Table.Document, span.Start, span.End);
            }
        }
    }
}
