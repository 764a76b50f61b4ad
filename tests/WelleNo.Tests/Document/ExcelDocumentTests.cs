/*
 * Drives the Excel processor through IDocumentBuilder, writing and reading real .xlsx files and
 * checking them with NPOI. The tests cover the attribute-driven layout (title row, header row,
 * data rows), per-build options for rounding and for [Ignore], the retry path when a save fails,
 * and rejection of an unknown extension. Every builder comes from DocumentTestHost's shared
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Document
{
    public class ExcelDocumentTests
    {
        private static IDocumentBuilder<T> Builder<T>() where T : class => DocumentTestHost.Provider.Get<IDocumentBuilder<T>>();

        /// <summary>
        /// The null-conditional calls turn a missing row or cell into null instead of an exception,
        /// which is why column 3 in the header check reads null.
        /// </summary>
        private static string Text(ISheet sheet, int row, int column) => sheet.GetRow(row)?.GetCell(column)?.ToString();

        [WpfFact]
        public void WritesAttributedModelsToXlsx()
        {
            var file = DocumentTestHost.TempFile("samples.xlsx");
            var samples = new List<Sample>
            {
                new Sample { Code = "S1", Name = "soil", Grade = 1.5, Note = "x" },
                new Sample { Code = "S2", Name = "rock", Grade = 2, Note = "y" }
            };

            // A bare ".xlsx" picks the processor by extension, with no template file to read.
            Assert.True(Builder<List<Sample>>().SetTemplate(".xlsx").FillData(samples).Build().WriteAsync(file).Result);

            using (var stream = File.OpenRead(file))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("样品", sheet.SheetName);
                // The title takes row 0, merged over the three written columns; [Ignore] leaves Note out.
                Assert.Equal("样品清单", Text(sheet, 0, 0));
                // The title merge spans the three written columns, A to C, in row 1.
                Assert.Equal("A1:C1", sheet.GetMergedRegion(0).FormatAsString());
                Assert.Equal(new[] { "编号", "名称", "含量", null }, Enumerable.Range(0, 4).Select(c => Text(sheet, 1, c)).ToArray());
                Assert.Equal(new[] { "S1", "soil", "1.5" }, Enumerable.Range(0, 3).Select(c => Text(sheet, 2, c)).ToArray());
                // Numbers are stored as numeric cells, not text: Grade 2 reads back as 2.0.
                Assert.Equal(2, sheet.GetRow(3).GetCell(2).NumericCellValue);
            }
        }

        [WpfFact]
        public void ReadsXlsxIntoModelsAndTables()
        {
            var file = DocumentTestHost.TempFile("read.xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("样品");
            // Writes a header row, then two data rows, every cell as a string.
            new[] { new[] { "编号", "名称", "含量" }, new[] { "S1", "SOIL", "1.25" }, new[] { "S2", "Rock", "3" } }
                .Select((cells, r) => (cells, row: sheet.CreateRow(r))).ToList()
                .ForEach(p => p.cells.Select((v, c) => (v, c)).ToList().ForEach(x => p.row.CreateCell(x.c).SetCellValue(x.v)));
            using (var stream = File.Create(file))
            {
                book.Write(stream);
            }

            // Header names map the cells onto properties: the text "1.25" parses into Grade, and
            // "SOIL" keeps its case.
            var models = Builder<Sample>().SetTemplate(file).Build().ReadAsync().Result;
            Assert.Equal(new[] { "S1|SOIL|1.25", "S2|Rock|3" }, models.Select(m => $"{m.Code}|{m.Name}|{m.Grade}").ToArray());

            // The workbook has one sheet and the read returns exactly one table, named after that
            // sheet.
            var table = Builder<DataTable>().SetTemplate(file).Build().ReadAsync().Result.Single();
            Assert.Equal("样品", table.TableName);
            Assert.Equal(new[] { "编号", "名称", "含量" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            // Row 0 holds the header, which becomes the column names, so Rows[1] is the second
            // data row, and its values stay strings.
            Assert.Equal(new object[] { "S2", "Rock", "3" }, table.Rows[1].ItemArray);
        }

        [WpfFact]
        public void IgnoreSwitchAndMathRoundShapeTheCells()
        {
            var file = DocumentTestHost.TempFile("rounded.xlsx");
            // Rounding to two places, plus Note written despite its [Ignore] attribute.
            var options = DocumentOptions.CreateNew(o => o.AddMathRound(2).AddDocumentIgnoreAttributeEnabled(false));

            Builder<List<Sample>>().SetTemplate(".xlsx").SetOptions(options)
                .FillData(new List<Sample> { new Sample { Code = "S1", Name = "a", Grade = 3.14159, Note = "kept" } }).Build().WriteAsync(file).Wait();

            using (var stream = File.OpenRead(file))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("Note", Text(sheet, 1, 3));
                Assert.Equal("kept", Text(sheet, 2, 3));
                // 3.14159 is written as 3.14.
                Assert.Equal(3.14, sheet.GetRow(2).GetCell(2).NumericCellValue);
            }
        }

        [WpfFact]
        public void FailedSaveAsksErrorOccurredAndRetriesOnItsAnswer()
        {
            // The target is held open, as Excel holds a file; the handler closes it and asks to retry, as 009's prompt does.
            var file = DocumentTestHost.TempFile("open.xlsx");
            // File.Create opens the file with FileShare.None, so the processor's save fails until
            // this handle is disposed.
            var holder = File.Create(file);
            var asked = new List<string>();
            // The handler records e.Source, releases the file, then sets ReTry so the processor
            // tries the save again.
            var options = DocumentOptions.CreateNew(o => o.ErrorOccurred = (s, e) => { asked.Add((string)e.Source); holder.Dispose(); e.ReTry = true; });

            Assert.True(Builder<List<Sample>>().SetTemplate(".xlsx").SetOptions(options).FillData(new List<Sample> { new Sample { Code = "S1" } }).Build().WriteAsync(file).Result);

            // The handler runs exactly once, with the target path as Source.
            Assert.Equal(new[] { file }, asked);
            using (var stream = File.OpenRead(file))
            {
                // Row 0 is the title and row 1 the header, so the first data value sits at row 2.
                Assert.Equal("S1", Text(new XSSFWorkbook(stream).GetSheetAt(0), 2, 0));
            }
        }

        [WpfFact]
        public void UnsupportedExtensionFailsWithTheBuildersMessage()
        {
            // The failure comes from Build itself, before any read or write is attempted.
            var error = Assert.Throws<InvalidOperationException>(() => Builder<Sample>().SetTemplate("report.txt").Build());
            Assert.Equal("不支持的文档处理类型：.txt", error.Message);
        }
    }
}
