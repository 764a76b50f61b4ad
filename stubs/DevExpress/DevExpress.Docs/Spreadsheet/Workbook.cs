// Stand-in for DevExpress.Spreadsheet.Workbook, DocumentFormat and WorksheetCollection (DevExpress Document
// Server): an in-memory workbook that loads and saves .xlsx/.xls through NPOI and .csv by hand; a loaded
// .xlsx/.xls is kept and saving writes the cells into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NPOI.SS.UserModel;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Undefined,
        Xlsx,
        Xls,
        Csv,
        OpenXml = Xlsx
    }

    public class Workbook : IDisposable
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
            CreateNewDocument();
        }

        public WorksheetCollection Worksheets { get; }

        /// <summary>The loaded NPOI workbook, which saving in its own format writes into; null for a new one.</summary>
        internal IWorkbook Book;

        /// <summary>Starts over with one empty sheet named Sheet1.</summary>
        public void CreateNewDocument()
        {
            Book = null;
            Worksheets.Clear();
            Worksheets.Add();
        }

        public void LoadDocument(string fileName) => LoadDocument(fileName, FormatOf(fileName));

        public void LoadDocument(string fileName, DocumentFormat format)
        {
            Book = null;
            Worksheets.Clear();
            SpreadsheetFile.Load(this, fileName, format);
            if (Worksheets.Count == 0)
            {
                Worksheets.Add();
            }
        }

        public Task<bool> LoadDocumentAsync(string fileName) => Task.Run(() =>
        {
            LoadDocument(fileName);
            return true;
        });

        public void SaveDocument(string fileName) => SaveDocument(fileName, FormatOf(fileName));

        public void SaveDocument(string fileName, DocumentFormat format) => SpreadsheetFile.Save(this, fileName, format);

        public Task SaveDocumentAsync(string fileName) => Task.Run(() => SaveDocument(fileName));

        /// <summary>
        /// Dispose does nothing in this stub, while the DevExpress Workbook releases the document's
        /// resources here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Any extension other than .xlsx, .xlsm, .xls and .csv throws NotSupportedException here,
        /// and .xlsm is read and written as Xlsx. DevExpress also handles other formats, such as
        /// .xlsb, .ods and .txt.
        /// </summary>
        internal static DocumentFormat FormatOf(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".xlsx":
                case ".xlsm":
                    return DocumentFormat.Xlsx;
                case ".xls":
                    return DocumentFormat.Xls;
                case ".csv":
                    return DocumentFormat.Csv;
                default:
                    throw new NotSupportedException($"The spreadsheet stand-in reads and writes .xlsx, .xls and .csv only, not \"{fileName}\".");
            }
        }
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count => sheets.Count;

        public Worksheet this[int index] => sheets[index];

        public Worksheet Add() => Insert(sheets.Count);

        public Worksheet Add(string name) => Insert(sheets.Count, name);

        public Worksheet Insert(int index)
        {
            var n = sheets.Count + 1;
            while (sheets.Any(s => string.Equals(s.Name, "Sheet" + n, StringComparison.OrdinalIgnoreCase)))
            {
                n++;
            }
            return Insert(index, "Sheet" + n);
        }

        public Worksheet Insert(int index, string name)
        {
            var sheet = new Worksheet(workbook) { Name = name };
            sheets.Insert(index, sheet);
            return sheet;
        }

        /// <summary>A workbook keeps at least one sheet, so removing the last one throws.</summary>
        public void Remove(Worksheet worksheet)
        {
            if (sheets.Count == 1 && sheets[0] == worksheet)
            {
                throw new InvalidOperationException("A workbook must contain at least one worksheet.");
            }
            sheets.Remove(worksheet);
        }

        public void RemoveAt(int index) => Remove(sheets[index]);

        internal int IndexOf(Worksheet worksheet) => sheets.IndexOf(worksheet);

        internal void Clear() => sheets.Clear();

        public IEnumerator<Worksheet> GetEnumerator() => sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
