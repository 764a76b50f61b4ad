/*
 * Writes an audit row for each edited field, and decides from a role string whether the user may
 * edit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <inheritdoc/>
    internal class EditRecordService : ServiceBase<Editrecord>, IEditRecordService
    {
        /// <inheritdoc/>
        public bool Add(string tableName, string tableDataId, string tableField, object oldValue, object newValue, string changeUserName)
        {
            // Each record gets a new GUID id and the local time. Old and new values are stored
            // through ToString, while null stays null.
            var record = new Editrecord
            {
                Id = Guid.NewGuid().ToString(),
                Tabledataid = tableDataId,
                Date = DateTime.Now,
                Modifier = changeUserName,
                Newvalue = newValue != null ? newValue.ToString() : null,
                Oldvalue = oldValue != null ? oldValue.ToString() : null,
                Remark = string.Empty,
                Tablefield = tableField,
                Tablename = tableName
            };
            return base.Add(record);
        }

        /// <inheritdoc/>
        public bool CanEdit(string roleString)
        {
            if (string.IsNullOrWhiteSpace(roleString))
            {
                return false;
            }
            // Matches are substrings. The Chinese role names are matched literally. In the English
            // names only the first letter of each word may vary in case, so "Senior project
            // leader" passes and "PROJECT LEADER" does not.
            if (roleString.Contains("项目负责人") || roleString.Contains("技术负责人"))
            {
                return true;
            }
            if (Regex.IsMatch(roleString,@"[Pp]roject [Ll]eader") || Regex.IsMatch(roleString,@"[Tt]echnical [Dd]irector"))
            {
                return true;
            }
            return false;
        }
    }
}
