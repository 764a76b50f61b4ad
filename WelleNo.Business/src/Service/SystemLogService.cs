/*
 * Reads and writes operation-log rows through PDF.NET OQL queries and DbHelper. Reads run on the
 * thread pool and return rows with the highest Sortvalue first, and SaveLog numbers each new row
 * from the current row count. StrConverterCmp turns a text filter of AND-joined IN clauses into
 * one condition, building each clause with GetOQLCompare.
 */
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WelleNo.Business.Service
{
    public class SystemLogService
    {
        public static async Task<IReadOnlyList<SysLoginfo>> GetLogInfoAsync()
        {
            // Task.Run moves the blocking DbHelper query off the caller's thread, and every row is
            // returned.
            return await Task.Run(() =>
            {
                var info = new SysLoginfo();
                var oql = OQL.From(info)
                .Select()
                .OrderBy(info.Sortvalue, "DESC")
                .END;
               
                return DbHelper.QueryList<SysLoginfo>(oql);
            });
        }
        public static async Task<IReadOnlyList<SysLoginfo>> GetList(int pageSize, int curPage, int recordCount, OQLCompareFunc<SysLoginfo> cmpFunc)
        {
            return await Task.Run(() =>
            {
                var info = new SysLoginfo();
                var oql = OQL.From(info)
                .Select()
                .Where(cmpFunc)
                .OrderBy(info.Sortvalue, "DESC")
                .END;
                // Limit takes the page size and page number, and PageWithAllRecordCount passes the
                // paged query the total row count the caller already holds.
                oql.Limit(pageSize, curPage);
                oql.PageWithAllRecordCount = recordCount;
                return DbHelper.QueryList<SysLoginfo>(oql);
            });
        }
        /// <summary>
        /// 将用户操作日志保存到数据库
        /// </summary>
        public static void SaveLog(string content, string type = null)
        {
            try
            {
                var log = new SysLoginfo();
                // The row count is read back through the Sortvalue field of the result, so with 5
                // rows stored the new log gets Sortvalue 6. The record also takes the first IPv4
                // address of this host, or null if it has none, and the current user and system,
                // each null when not set.
                var temp = DbHelper.QueryObject<SysLoginfo>(OQL.From(log).Select().Count(log.Sortvalue, "").END);
                    //构建一条日志数据
                    var info = new SysLoginfo
                    {
                        Id = Guid.NewGuid().ToString(),
                        Ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork)?.ToString(),
                        Operationdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        Userid = SystemLoader.CurrentUser?.Id,
                        Username = SystemLoader.CurrentUser?.Realname,
                        Sortvalue = temp == null ? 0:temp.Sortvalue + 1,
                        Operationtype = type,
                        Operationinfo = content,
                        Systemname = SystemLoader.CurrentSystem?.Sysname
                    };
                    //插入该日志数据到数据库
                    DbHelper.Insert(info);
            }
            catch (Exception ex)
            {
                // Any failure in the count, the host lookup or the insert is logged and swallowed,
                // so SaveLog never throws to its caller and that entry is simply lost.
                Utility.Common.LogHelper.Error(ex.StackTrace, ex);
            }

        }
        /// <summary>
        /// Turns a filter string into a query: clauses joined by the word "and" (any case), each
        /// clause in the form "x.Field IN ('a','b')".
        /// </summary>
        internal static async Task<IReadOnlyList<SysLoginfo>> StrConverterCmp(string filter)
        {
            return await Task.Run(() =>
                {
                    var log = new SysLoginfo();
                    var oql = new OQL(log);
                    OQLCompare cmp = new OQLCompare(oql);
                    OQLCompare cmp2 = null;
                   
                    // An empty or null filter returns every row, without the Sortvalue ordering
                    // the other reads apply.
                    if (string.IsNullOrEmpty(filter))
                    {
                        oql = oql.Select().END;
                        return DbHelper.QueryList<SysLoginfo>(oql);
                    }
                    // Square brackets are stripped first, so "[x].[Operationtype]" reads as
                    // "x.Operationtype".
                    filter = filter.Replace("[", "").Replace("]", "");
                    // The word-boundary pattern splits only on a whole "and": "Brand" stays
                    // intact, while "AND" and "and" both split.
                    var strNond = Regex.Split(filter, @"\band\b", RegexOptions.IgnoreCase);
                    // The first clause seeds the condition and each later one is joined with &=,
                    // so every clause must hold.
                    cmp2= GetOQLCompare(log, cmp, strNond[0]);
                    for (int i = 1; i < strNond.Count(); i++)
                    {
                       cmp2 &= GetOQLCompare(log, cmp, strNond[i]);
                       
                    }
                    oql = oql.Select().Where(cmp2).END;
                    return DbHelper.QueryList<SysLoginfo>(oql);
                });
                
        }
        private static OQLCompare GetOQLCompare(SysLoginfo info, OQLCompare cmp, string filter)
        {
            OQLCompare cmp1 = null;
            // The clause is split on spaces and only tokens 0 and 2 are read, so the middle token
            // is ignored, the comparison is always IN and the value list must contain no spaces.
            // Example: "x.Operationtype in ('a','b')" gives the field Operationtype and the values
            // a and b.
            var condition = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int strTemp = condition[0].LastIndexOf('.');
            string fildName = condition[0].Substring(strTemp + 1);
            var strFilds = condition[2].Replace('(', ' ');
            strFilds = strFilds.Replace(')', ' ');
            strFilds = strFilds.Replace('\'', ' ');
            // Parentheses and quotes become spaces, so "('a','b')" splits on commas into values
            // that keep padding; every value is trimmed.
            var filds = strFilds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
            // The field is looked up on the entity by its name, so the text after the last dot
            // must name a SysLoginfo property.
            cmp1 = cmp.Comparer<object>(info[fildName], 
                OQLCompare.CompareType.IN, 
                filds);
            return cmp1;

        }

    }
}
