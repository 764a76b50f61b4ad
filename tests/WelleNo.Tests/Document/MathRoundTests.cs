/*
 * Tests the value formatting that DocumentProcessorBase applies through its protected FormatValue.
 * It uses a processor whose other members are empty stubs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelleNo.Document;
using Xunit;

namespace WelleNo.Tests.Document
{
    public class MathRoundTests
    {
        /// <summary>Exposes the value formatting every processor applies to the cells it writes.</summary>
        private class Formatter : DocumentProcessorBase<object>
        {
            /// <summary>
            /// The file-type and I/O members only satisfy the abstract base; the test never calls
            /// them.
            /// </summary>
            public override IReadOnlyCollection<string> SupportedFileTypes => new string[0];

            public override Task<IReadOnlyList<object>> ReadAsync() => null;

            public override Task<bool> WriteAsync(string fileFullPath) => null;

            public override Task<bool> AppendAsync(string fileFullPath) => null;

            /// <summary>
            /// Makes the protected FormatValue callable from the test.
            /// </summary>
            public string Format(string value) => FormatValue(value);
        }

        [Fact]
        public void RoundsDecimalsAndPadsIntegersOnlyWhenAsked()
        {
            var formatter = new Formatter { Options = DocumentOptions.CreateNew(o => o.AddMathRound(2).AddDateTimeFormatter("yyyy/MM/dd")) };
            Assert.Equal("3.14", formatter.Format("3.14159"));
            // Without padding, an integer passes through unchanged instead of becoming "12.00".
            Assert.Equal("12", formatter.Format("12"));
            // Date text is reparsed and written in the configured pattern.
            Assert.Equal("2024/05/06", formatter.Format("2024-05-06 10:00:00"));

            // The second argument turns on padding integers to the decimal count. Options stays
            // mutable after it is assigned, so this changes the same formatter.
            formatter.Options.AddMathRound(3, true);
            Assert.Equal("12.000", formatter.Format("12"));
        }
    }
}
