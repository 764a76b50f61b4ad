using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using PWMIS.DataMap.Entity;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.DbModels;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class ShippedDatabaseTests
    {
        /// <summary>
        /// The default database holds the table of every entity the parts read and write (001's bookmarks,
        /// 006's system tables, 009's sampling tables) with every column the entity maps.
        /// </summary>
        [Fact]
        public void EveryEntityHasItsTableAndColumns()
        {
            using (var db = new SQLiteConnection("Data Source=" + Business.BusinessDb.RepoFile("WelleNo.Shell", "Configs", "GeoChemMaster.db") + ";Read Only=True"))
            {
                db.Open();
                var missing = new List<string>();
                foreach (var entity in new[] { typeof(PrjBookmark), typeof(SysUserinfo), typeof(UserInfo) }.SelectMany(Entities))
                {
                    var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    using (var reader = new SQLiteCommand($"PRAGMA table_info(\"{entity.GetTableName()}\")", db).ExecuteReader())
                        while (reader.Read()) columns.Add(reader.GetString(1));
                    missing.AddRange(entity.PropertyNames.Where(c => !columns.Contains(c.Trim())).Select(c => entity.GetTableName() + "." + c));
                }
                Assert.Empty(missing);
            }
        }

        /// <summary>The entities in the namespace of the given one (the rest of its assembly may need WPF).</summary>
        private static IEnumerable<EntityBase> Entities(Type sample)
        {
            Type[] types;
            try { types = sample.Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => t.Namespace == sample.Namespace && typeof(EntityBase).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (EntityBase)Activator.CreateInstance(t));
        }
    }
}
