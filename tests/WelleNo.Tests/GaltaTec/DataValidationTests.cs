/*
 * Runs DataValidationUtility.Validate on DiscripAdddiscard records: a filled one, one with an
 * empty Id, and null.
 */
using System;
using System.Linq;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class DataValidationTests
    {
        /// <summary>
        /// Puts "x" in every writable string property except Id and storage_id. storage_id stays
        /// null, yet the record still passes.
        /// </summary>
        private static DiscripAdddiscard Filled()
        {
            var record = new DiscripAdddiscard { Id = "d1" };
            foreach (var p in typeof(DiscripAdddiscard).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.Name != "Id" && p.Name != "storage_id"))
                p.SetValue(record, "x");
            return record;
        }

        [Fact]
        public void FilledRecordPasses_EmptyTextNamed_AllowEmptyAndValuesSkipped()
        {
            Assert.True(DataValidationUtility.Validate(Filled()).IsValid);

            var missing = Filled();
            missing.Id = "";
            var result = DataValidationUtility.Validate(missing);
            Assert.False(result.IsValid);
            // The empty Id is reported as exactly one error, named by the property name.
            Assert.Equal(new[] { "Id" }, result.Errors);

            // A null record yields an invalid result instead of throwing.
            Assert.False(DataValidationUtility.Validate(null).IsValid);
        }
    }
}
