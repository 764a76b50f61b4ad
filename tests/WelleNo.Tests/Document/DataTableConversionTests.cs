/*
 * Converts a list of attributed Sample models to a DataTable and back.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelleNo.Document;
using Xunit;

namespace WelleNo.Tests.Document
{
    public class DataTableConversionTests
    {
        private static readonly List<Sample> Samples = new List<Sample>
        {
            new Sample { Code = "S1", Name = "Soil", Grade = 1.5, Note = "n1" },
            new Sample { Code = "S2", Name = "Rock", Grade = 2, Note = "n2" }
        };

        [WpfFact]
        public void ConvertsModelsToTablesAndBack()
        {
            _ = DocumentTestHost.Provider;

            // Columns take their ExcelHeader names, Note is left out for its [Ignore], and values
            // arrive as text: 1.5 becomes "1.5".
            var table = Samples.ToDataTable();
            Assert.Equal(new[] { "编号", "名称", "含量" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(new object[] { "S1", "Soil", "1.5" }, table.Rows[0].ItemArray);

            // This variant ignores [Ignore] and names columns after properties, so Note is column
            // 3.
            var all = Samples.ToDataTableAllProperty();
            Assert.Equal("Note", all.Columns[3].ColumnName);
            Assert.Equal("n2", all.Rows[1][3]);

            // The header-named text columns map back onto properties, so "2" becomes the double 2.
            var models = table.ToList<Sample>();
            Assert.Equal(new[] { "S1|Soil|1.5", "S2|Rock|2" }, models.Select(m => $"{m.Code}|{m.Name}|{m.Grade}").ToArray());
        }
    }
}
