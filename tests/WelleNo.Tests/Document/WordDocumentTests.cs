/*
 * Exercises the Word support. One test fills a generated .docx template through IDocumentBuilder,
 * the other merges two documents with WordUtil.Merge. Results are checked as the run text of each
 * paragraph and the number of sectPr elements.
 */
using System.Collections.Generic;
using System.Linq;
using WelleNo.Document.Abstractions;
using WelleNo.Document.Utility;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Document
{
    public class WordDocumentTests
    {
        public class Item
        {
            public string Code { get; set; }

            public string Name { get; set; }
        }

        public class Report
        {
            public string Title { get; set; }

            public List<Item> Items { get; set; }
        }

        /// <summary>
        /// An empty bookmark whose start and end share the id. The processor finds it by name.
        /// </summary>
        private static string Bookmark(int id, string name) => $"<w:bookmarkStart w:id=\"{id}\" w:name=\"{name}\"/><w:bookmarkEnd w:id=\"{id}\"/>";

        private static string Cell(string content) => $"<w:tc><w:p>{content}</w:p></w:tc>";

        /// <summary>
        /// xml:space="preserve" keeps any leading or trailing spaces of the run text.
        /// </summary>
        private const string Run = "<w:r><w:t xml:space=\"preserve\">{0}</w:t></w:r>";

        /// <summary>A title bookmark, then a table whose second row holds one bookmark per column of the Items list.</summary>
        private static string Template() => DocumentTestHost.WriteDocx("template.docx",
            "<w:p>" + string.Format(Run, "标题：") + Bookmark(1, "Title") + "</w:p>" +
            "<w:tbl><w:tblPr/><w:tblGrid><w:gridCol/><w:gridCol/></w:tblGrid>" +
            "<w:tr>" + Cell(string.Format(Run, "编号")) + Cell(string.Format(Run, "名称")) + "</w:tr>" +
            "<w:tr>" + Cell(Bookmark(2, "Items_Code")) + Cell(Bookmark(3, "Items_Name")) + "</w:tr></w:tbl><w:p/>");

        [WpfFact]
        public void FillsTemplateBookmarksAndTableRows()
        {
            var file = DocumentTestHost.TempFile("report.docx");
            var report = new Report
            {
                Title = "月报",
                Items = new List<Item> { new Item { Code = "A1", Name = "甲" }, new Item { Code = "A2", Name = "乙" } }
            };

            // Title fills the bookmark of the same name. Items fills the table row whose bookmarks
            // are named Items_<property>.
            Assert.True(DocumentTestHost.Provider.Get<IDocumentBuilder<Report>>().SetTemplate(Template()).FillData(report).Build().WriteAsync(file).Result);

            var paragraphs = DocumentTestHost.DocxParagraphs(file, out _);
            // The bookmark row is filled with A1/甲 and one more row is added for A2/乙, leaving no
            // empty template row. The trailing "" is the template's closing <w:p/>.
            Assert.Equal(new[] { "标题：月报", "编号", "名称", "A1", "甲", "A2", "乙", "" }, paragraphs);
        }

        [WpfFact]
        public void MergesDocumentsEachInItsOwnSection()
        {
            var first = DocumentTestHost.WriteDocx("first.docx", "<w:p>" + string.Format(Run, "第一份") + "</w:p>");
            var second = DocumentTestHost.WriteDocx("second.docx", "<w:p>" + string.Format(Run, "第二份") + "</w:p>");
            var merged = DocumentTestHost.TempFile("merged.docx");

            // Merges the two files in the given order into the target.
            Assert.True(WordUtil.Merge(new[] { first, second }, merged));

            var paragraphs = DocumentTestHost.DocxParagraphs(merged, out var sections);
            // The check ignores empty paragraphs and compares only text order.
            Assert.Equal(new[] { "第一份", "第二份" }, paragraphs.Where(p => p.Length > 0).ToArray());
            // Each source keeps its own section: two sectPr in total.
            Assert.Equal(2, sections);
        }
    }
}
