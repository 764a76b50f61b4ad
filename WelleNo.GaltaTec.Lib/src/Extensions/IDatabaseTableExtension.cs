/*
 * Compares the column layout of two tables that share one entity type and returns a list of
 * differences, each with localized info text. A name mismatch or a missing table yields a single
 * entry and stops there. Otherwise the column map of the table with more columns is walked, with x
 * walked on a tie, and each column is looked up in the other table. Some type names are treated as
 * equal, and VARCHAR columns are compared by length.
 */
using PWMIS.DataMap.Entity;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PWMIS.Common;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class IDatabaseTableExtension
    {
        /// <summary>
        /// An empty list means no differences were found among the columns that were walked.
        /// </summary>
        public static IReadOnlyList<ExceptModel<KeyValuePair<string, string>>>? Except<TDBModel>(
            this IDatabaseTable<TDBModel> x, IDatabaseTable<TDBModel> y)
            where TDBModel : EntityBase
        {
            //如果x和y为空，则抛出异常
            if (x == null || y == null) throw new ArgumentNullException("x或y参数不能为空");
            //返回结果集
            List<ExceptModel<KeyValuePair<string, string>>> result =
                new List<ExceptModel<KeyValuePair<string, string>>>();
            // Localized strings come from the ILocalization plugin. A missing key gives null,
            // which is concatenated as empty text in the column messages.
            var locator = AppHost.Current.PluginProvider.Get<ILocalization>();
            #region 表名检查
            // Different table names are reported and returned at once, without checking existence
            // or columns.
            if (x.Name != y.Name)
            {
                result.Add(new ExceptModel<KeyValuePair<string, string>>
                {
                    ItemA = new KeyValuePair<string, string>($"Table",x.Name),
                    ItemB = new KeyValuePair<string, string>($"Table",y.Name),
                    Info = locator.GetString("InconsistentTableNamesString")??""
                });
                return result;
            }

            //如果两个表都不存在，则返回
            if (!x.Exists() && !y.Exists())
            {
                result.Add(new ExceptModel<KeyValuePair<string, string>>
                {
                    ItemA = new KeyValuePair<string, string>($"Table", x.Name),
                    ItemB = new KeyValuePair<string, string>($"Table", y.Name),
                    Info = locator.GetString("TableMissingString")!
                });
                return result;
            }
            else
            {
                // If exactly one table is missing, existR records it and the method returns before
                // any columns are read. If both were missing, the earlier branch has already
                // returned.
                ExceptModel<KeyValuePair<string, string>>? existR = null;
                //如果A表不存在，则将A表设置为空
                if (!x.Exists())
                {
                    existR = new ExceptModel<KeyValuePair<string, string>>()
                    {
                        ItemB = new KeyValuePair<string, string>($"Table", x.Name),
                        Info = locator.GetString("TableMissingString")!
                    };
                }
                //如果B表不存在，则将B表设置为空
                if (!y.Exists())
                {
                    existR = new ExceptModel<KeyValuePair<string, string>>()
                    {
                        ItemA = new KeyValuePair<string, string>($"Table", x.Name),
                        Info = locator.GetString("TableMissingString")!
                    };

                }
                if (existR is not null)
                {
                    result.Add(existR);
                    return result;
                }
            }
            #endregion

            //如果两个表都存在，则开始比对列
           

            var xS = x.GetStructures();
            // GetStructures gives a map from column name to type string, and TryGetValue below
            // relies on it.
            var yS = y.GetStructures();

            // The larger map is walked, so a column found only in the smaller table is not
            // examined.
            if (xS.Count >= yS.Count)
            {
                foreach (var item in xS)
                {
                    //判断B表是否存在该列
                    if (yS.TryGetValue(item.Key, out string? type))
                    {
                        // These pairs count as matching: INT with INTEGER, DOUBLE with FLOAT, and
                        // any two types that both start with DATETIME, ignoring case.
                        if (type == item.Value
                            || (type == "INTEGER" && item.Value == "INT")
                            || (type == "INT" && item.Value == "INTEGER")
                            || (type == "DOUBLE" && item.Value == "FLOAT")
                            || (type == "FLOAT" && item.Value == "DOUBLE")
                            || (type.StartsWith("DATETIME", StringComparison.OrdinalIgnoreCase) &&
                                item.Value.StartsWith("DATETIME", StringComparison.OrdinalIgnoreCase))
                           ) { }
                        else if (item.Value.StartsWith("VARCHAR(", StringComparison.OrdinalIgnoreCase) &&
                                 type.StartsWith("VARCHAR(", StringComparison.OrdinalIgnoreCase))
                        {
                            // The first run of digits in each type is taken as the length. For
                            // example, x VARCHAR(50) against y VARCHAR(20) is reported because 50
                            // > 20, while x VARCHAR(20) against y VARCHAR(50) is accepted.
                            if (int.Parse(Regex.Match(item.Value, "[0-9]{1,}").Value,
                                    System.Globalization.CultureInfo.InvariantCulture) >
                                int.Parse(Regex.Match(type, "[0-9]{1,}").Value,
                                    System.Globalization.CultureInfo.InvariantCulture))
                            {
                                result.Add(new ExceptModel<KeyValuePair<string, string>>
                                {
                                    ItemA = item,
                                    ItemB = new KeyValuePair<string, string>(item.Key, type),
                                    Info = item.Key + " " + locator.GetString("InconsistentFieldTypeString")
                                });
                            }
                        }
                        else
                        {
                            // Any other type difference, including VARCHAR against a different
                            // type, is reported with both column types.
                            result.Add(new ExceptModel<KeyValuePair<string, string>>
                            {
                                ItemA = item,
                                ItemB = new KeyValuePair<string, string>(item.Key, type),
                                Info = item.Key + " " + locator.GetString("InconsistentFieldTypeString")
                            });
                        }
                    }
                    else
                    {
                        // A column of x with no match in y is reported with only ItemA set.
                        result.Add(new ExceptModel<KeyValuePair<string, string>>
                        {
                            ItemA = item,
                            Info = item.Key + " " + locator.GetString("MissingFieldString")
                        });
                    }
                }
            }
            else if (xS.Count < yS.Count)
            {
                // Mirrors the branch above with y walked. ItemA still holds x's side, so each
                // entry keeps the x/y order.
                foreach (var item in yS)
                {
                    //判断A表是否存在该列
                    if (xS.TryGetValue(item.Key, out string? type))
                    {
                        if (type == item.Value
                            || (type == "INTEGER" && item.Value == "INT")
                            || (type == "INT" && item.Value == "INTEGER")
                            || (type == "DOUBLE" && item.Value == "FLOAT")
                            || (type == "FLOAT" && item.Value == "DOUBLE")
                            || (type.StartsWith("DATETIME", StringComparison.OrdinalIgnoreCase) &&
                                item.Value.StartsWith("DATETIME", StringComparison.OrdinalIgnoreCase))
                           ) { }
                        else if (item.Value.StartsWith("VARCHAR(", StringComparison.OrdinalIgnoreCase) &&
                                 type.StartsWith("VARCHAR(", StringComparison.OrdinalIgnoreCase))
                        {
                            // Here item is y's column and type is x's, so the test again reports
                            // only when x's VARCHAR length is greater. For example, y VARCHAR(10)
                            // against x VARCHAR(40) is reported.
                            if (int.Parse(Regex.Match(item.Value, "[0-9]{1,}").Value,
                                    System.Globalization.CultureInfo.InvariantCulture) <
                                int.Parse(Regex.Match(type, "[0-9]{1,}").Value,
                                    System.Globalization.CultureInfo.InvariantCulture))
                            {
                                result.Add(new ExceptModel<KeyValuePair<string, string>>
                                {
                                    ItemA = new KeyValuePair<string, string>(item.Key, type),
                                    ItemB = item,
                                    Info = item.Key + " " + locator.GetString("InconsistentFieldTypeString")
                                });
                            }
                        }
                        else{
                            result.Add(new ExceptModel<KeyValuePair<string, string>>
                            {
                                ItemA = new KeyValuePair<string, string>(item.Key, type),
                                ItemB = item,
                                Info = item.Key + " " + locator.GetString("InconsistentFieldTypeString")
                            });
                        }
                    }
                    else
                    {
                        // A column of y with no match in x is reported with only ItemB set.
                        result.Add(new ExceptModel<KeyValuePair<string, string>>
                        {
                            ItemB = item,
                            Info = item.Key + " " + locator.GetString("MissingFieldString")
                        });
                    }
                }
            }

            return result;
        }
    }
}
