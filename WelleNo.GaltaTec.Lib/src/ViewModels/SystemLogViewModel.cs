/*
 * Shows the system log as a paged list. The view model loads the stored log entries, plus entries
 * built from data edit records, on a pool thread, then copies one page at a time from LogInfos
 * into TempInfos, which the view displays. Paging happens in memory: CurrentPage, AllPages,
 * DisplayNumber and AllRecords describe the page, and each paging command rebuilds TempInfos from
 * LogInfos. A filter command replaces the whole list with the result of a query built from a text
 * filter, and an export command hands the full list, the current page and the selection to a
 * separate window. The nested SystemLogService holds the queries and a method that writes new log
 * entries.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using PWMIS.DataMap.Entity;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static WelleNo.Utility.Db.DbHelper;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class SystemLogViewModel : ViewModelBase
    {
        /// <summary>
        /// AllRecords is set together with LogInfos and is expected to equal LogInfos.Count,
        /// because LastPageEvent reads entries up to AllRecords.
        /// </summary>
        private int _allPages;
        private int _currentPage;
        private int _displayNumber;
        private int _allRecords;

        private string _filterText;
        /// <summary>
        /// LogInfos holds the whole result, TempInfos the slice for the current page and
        /// SelectItems the rows selected in the view.
        /// </summary>
        private ObservableCollection<LogInfoModel> _logInfos = new ObservableCollection<LogInfoModel>();
        private ObservableCollection<LogInfoModel> _tempInfos = new ObservableCollection<LogInfoModel>();
        private ObservableCollection<LogInfoModel> _selectItems = new ObservableCollection<LogInfoModel>();

        public SystemLogViewModel()
        {
            // With no database connection info nothing is loaded, leaving empty lists and zero
            // pages.
            if (DbHelper.DbInfo != null)
            {
                // The continuation is scheduled on the synchronization context of the constructing
                // thread, so the bound collections change there. FromCurrentSynchronizationContext
                // throws if that thread has no context, so the view model must be created on a
                // thread that has one.
                SystemLogService.GetLogInfoAsync().ContinueWith(r =>
                {
                    r.Result.ForEach(p => LogInfos.Add(p));
                    // The page size starts at 25, the first value in DisplayNumberList.
                    DisplayNumber = 25;
                    LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));
                    // The page count is a rounded-up division. At 25 per page, 60 entries give 60
                    // / 25 = 2 with remainder 10, so 3 pages, and 50 entries give exactly 2. Fewer
                    // than 25 entries, including none, give one page.
                    if (LogInfos.Count < DisplayNumber)
                    {
                        AllPages = 1;
                    }
                    else
                    {
                        AllPages = LogInfos.Count % DisplayNumber == 0 ? LogInfos.Count / DisplayNumber : LogInfos.Count / DisplayNumber + 1;
                    }
                    CurrentPage = 1;
                    AllRecords = r.Result.Count;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        #region 属性

        public ObservableCollection<LogInfoModel> LogInfos
        {
            get => _logInfos;
            set
            {
                _logInfos = value;
                RaisePropertyChanged(nameof(LogInfos));
            }
        }

        public ObservableCollection<LogInfoModel> TempInfos
        {
            get => _tempInfos;
            set
            {
                _tempInfos = value;
                RaisePropertyChanged(nameof(TempInfos));
            }
        }

        public ObservableCollection<LogInfoModel> SelectItems
        {
            get => _selectItems;
            set
            {
                _selectItems = value;
                RaisePropertyChanged(nameof(SelectItems));
            }
        }

        public int AllPages
        {
            get { return _allPages; }
            set
            {
                _allPages = value;
                RaisePropertyChanged(nameof(AllPages));
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }

        public int DisplayNumber
        {
            get { return _displayNumber; }
            set
            {
                _displayNumber = value;
                RaisePropertyChanged(nameof(DisplayNumber));
            }
        }

        public List<int> DisplayNumberList => new List<int>() { 25, 50, 100, 200 };

        public int AllRecords
        {
            get { return _allRecords; }
            set
            {
                _allRecords = value;
                RaisePropertyChanged(nameof(AllRecords));
            }
        }

        /// <summary>
        /// 筛选文本
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                _filterText = value;
                RaisePropertyChanged(nameof(FilterText));
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// Each command property returns a new DelegateCommand every time it is read.
        /// </summary>
        public System.Windows.Input.ICommand FirstPageCommand => new DelegateCommand(FirstPageEvent);

        public System.Windows.Input.ICommand LastPageCommand => new DelegateCommand(LastPageEvent);

        public System.Windows.Input.ICommand PreviousPageCommand => new DelegateCommand(PreviousPageEvent);

        public System.Windows.Input.ICommand NextPageCommand => new DelegateCommand(NextPageEvent);

        public System.Windows.Input.ICommand CurrentPageChangedCommand => new DelegateCommand(CurrentPageChangedEvent);

        public System.Windows.Input.ICommand DisplayNumberChangedCommand => new DelegateCommand(DisplayNumberChangedEvent);

        public System.Windows.Input.ICommand GetFilterDataCommand => new DelegateCommand(GetFilterDataEvent);

        public System.Windows.Input.ICommand ExportLogCommand => new DelegateCommand(ExportLogEvent);

        #endregion

        #region 命令事件

        /// <summary>
        /// 首页事件
        /// </summary>
        public void FirstPageEvent()
        {
            // Returning on a single page also guards the loop. More than one page means LogInfos
            // holds more than DisplayNumber entries, so indexes 0 to DisplayNumber - 1 all exist.
            if (CurrentPage == 1 || AllPages == 1) return;
            CurrentPage = 1;
            TempInfos.Clear();
            for (int i = 0; i < DisplayNumber; i++)
            {
                TempInfos.Add(LogInfos[i]);
            }
        }

        /// <summary>
        /// 末页事件
        /// </summary>
        public void LastPageEvent()
        {
            if (CurrentPage == AllPages) return;
            CurrentPage = AllPages;
            // The last page starts after all full pages. With 60 entries at 25 per page and 3
            // pages, it starts at 25 * 2 = 50 and reads entries 50 to 59, ending at AllRecords.
            var temp = DisplayNumber * (AllPages - 1);
            TempInfos.Clear();
            for (int i = temp; i < AllRecords; i++)
            {
                TempInfos.Add(LogInfos[i]);
            }
        }

        /// <summary>
        /// 上一页事件
        /// </summary>
        public void PreviousPageEvent()
        {
            if (CurrentPage == 1) return;
            CurrentPage -= 1;
            // Going back lands on a page that comes before another page, and such a page is always
            // full. The loop therefore reads DisplayNumber entries without an end check, as long
            // as CurrentPage stayed within 1 to AllPages.
            var skip = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (int i = skip; i < skip + DisplayNumber; i++)
            {
                TempInfos.Add(LogInfos[i]);
            }
        }

        /// <summary>
        /// 下一页事件
        /// </summary>
        public void NextPageEvent()
        {
            if (CurrentPage == AllPages) return;
            CurrentPage += 1;
            var skip = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (int i = skip; i < skip + DisplayNumber; i++)
            {
                // Only the last page can be short, so the loop stops at the end of the list. For
                // example, page 3 of 60 entries paged by 25 holds entries 50 to 59.
                if (i > LogInfos.Count - 1) return;
                TempInfos.Add(LogInfos[i]);
            }
        }

        /// <summary>
        /// 当前页改变事件
        /// </summary>
        public void CurrentPageChangedEvent()
        {
            // CurrentPage is read as the view has already set it. A page number past the last page
            // leaves TempInfos empty, because the loop stops at the first missing index.
            var skip = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (int i = skip; i < skip + DisplayNumber; i++)
            {
                if (i > LogInfos.Count - 1) return;
                TempInfos.Add(LogInfos[i]);
            }
        }

        /// <summary>
        /// 显示条数改变命令
        /// </summary>
        public void DisplayNumberChangedEvent()
        {
            // DisplayNumber must already hold the new size when this runs. The view returns to
            // page 1 and the page count is worked out again with the constructor's rounded-up
            // division. AllRecords stays as it is, because the list itself does not change.
            TempInfos.Clear();
            LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));
            CurrentPage = 1;
            if (LogInfos.Count < DisplayNumber)
            {
                AllPages = 1;
            }
            else
            {
                AllPages = LogInfos.Count % DisplayNumber == 0 ? LogInfos.Count / DisplayNumber : LogInfos.Count / DisplayNumber + 1;
            }
        }

        /// <summary>
        /// 获取筛选数据命令
        /// </summary>
        public void GetFilterDataEvent()
        {
            if (DbHelper.DbInfo != null)
            {
                // Unlike the first load, the filter result holds only stored log entries, without
                // the converted edit records. The current DisplayNumber is kept rather than reset
                // to 25.
                SystemLogService.StrConverterCmp(FilterText)
                .ContinueWith(r =>
                {
                    // A filter that fails (an unreadable clause, a database error) is shown, and
                    // the list stays as it was.
                    if (r.IsFaulted)
                    {
                        MessageService.ShowError(r.Exception.GetBaseException().Message);
                        return;
                    }
                    // The lists are cleared only after a successful query, then refilled and paged
                    // from page 1, and AllRecords takes the new count.
                    LogInfos.Clear();
                    TempInfos.Clear();
                    r.Result.ForEach(p => LogInfos.Add(p));
                    LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));
                    if (LogInfos.Count < DisplayNumber)
                    {
                        AllPages = 1;
                    }
                    else
                    {
                        AllPages = LogInfos.Count % DisplayNumber == 0 ? LogInfos.Count / DisplayNumber : LogInfos.Count / DisplayNumber + 1;
                    }
                    CurrentPage = 1;
                    AllRecords = r.Result.Count;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// 导出日志命令
        /// </summary>
        public void ExportLogEvent()
        {
            // The window receives the same collection objects and is shown with Show, so this
            // method returns without waiting for it to close.
            var win = new ExportLogPage(LogInfos, TempInfos, SelectItems);
            win.Show();
        }

        #endregion
        #region Service

        /// <summary>
        /// These are static query helpers over the SysLoginfo table, and each async method runs its
        /// query on a pool thread through Task.Run.
        /// </summary>
        private class SystemLogService
        {
            #region 获取Editrecord类型的List转SysLoginfo类型的List

            /// <summary>
            /// 获取Editrecord类型的List转SysLoginfo类型的List
            /// </summary>
            private static IReadOnlyList<SysLoginfo> GetEditRecordsToSysLoginfoList(List<SysLoginfo> list)
            {
                // New sort values start one past the largest value in the given list, or at 0 when
                // the list is empty, and rise by one per converted record. With a largest value of
                // 41, the records get 42, 43 and so on.
                int Sortvalue = (list.Count == 0 ? 0 : list.Max(p => p.Sortvalue) + 1);
                // The IP comes from the first listed entry logged on the same calendar day, else
                // from the first entry, else it is null. Operationdate values are parsed with
                // DateTime.Parse until one matches, so each one reached must parse. ToList
                // enumerates once, so each record gets a distinct sort value.
                return new DbHelper<Editrecord>().Query().Select(p => new SysLoginfo()
                {
                    Id = Guid.NewGuid().ToString(),
                    Ip = (list.FirstOrDefault(i => DateTime.Parse(i.Operationdate).ToString("yyyyMMdd") == p.Date.ToString("yyyyMMdd")))?.Ip ?? list.FirstOrDefault()?.Ip,
                    Operationdate = p.Date.ToString("yyyy-MM-dd HH:mm:ss"),
                    Operationtype = "更新数据",
                    Username = p.Modifier,
                    Operationinfo = $"{p.Tablename}：{p.Tablefield}：{p.Oldvalue}->{p.Newvalue}",
                    Sortvalue = Sortvalue++
                }).ToList();
            }
            #endregion

            #region 获取日志详细信息

            /// <summary>
            /// 获取日志详细信息
            /// </summary>
            public async static Task<IReadOnlyList<SysLoginfo>> GetLogInfoAsync()
            {
                return await Task.Run(() =>
                {
                    SysLoginfo info = new SysLoginfo();
                    // All stored entries are read in descending Sortvalue order, and the converted
                    // edit records are then appended.
                    List<SysLoginfo> sources = QueryList<SysLoginfo>(new OQL(info).Select().OrderBy(info.Sortvalue, "DESC").END);
                    sources.AddRange(GetEditRecordsToSysLoginfoList(sources));
                    // SaveLog and the edit-record mapping write dates as yyyy-MM-dd HH:mm:ss. For
                    // dates in that form, string order follows time order, so this sort puts the
                    // newest first.
                    return sources.OrderByDescending(p => p.Operationdate).ToList();
                });
            }
            #endregion

            #region 获取日志详细信息列表

            /// <summary>
            /// 条数设置获取
            /// </summary>
            public async static Task<IReadOnlyList<SysLoginfo>> GetList(int pageSize, int curPage, int recordCount, OQLCompareFunc<SysLoginfo> cmpFunc)
            {
                return await Task.Run(() =>
                {
                    SysLoginfo info = new SysLoginfo();
                    OQL q = OQL.From(info).Select().Where(cmpFunc).OrderBy(info.Sortvalue, "DESC").END;
                    q.Limit(pageSize, curPage);
                    q.PageWithAllRecordCount = recordCount;
                    List<SysLoginfo> sources = QueryList<SysLoginfo>(q);
                    // The converted edit records are added after the page has been read. The
                    // result is therefore the page plus those records, re-sorted by date.
                    sources.AddRange(GetEditRecordsToSysLoginfoList(sources));
                    return sources.OrderByDescending(p => p.Operationdate).ToList();
                });
            }
            #endregion

            #region 保存日志信息


            /// <summary>
            /// 保存日志信息
            /// </summary>
            /// <param name="content">保存的信息</param>
            /// <param name="type">信息类型</param>
            public static void SaveLog(string content, string type = null)
            {
                SysLoginfo info = new SysLoginfo();
                OQL q1 = new OQL(info);
                // This selects a count over Sortvalue and reads the resulting row into a
                // SysLoginfo. That row's Sortvalue plus one becomes the new entry's sort value, or
                // 0 when no row comes back.
                OQL q = q1.Select().Count(info.Sortvalue, "").END;
                SysLoginfo optinfo = QueryObject<SysLoginfo>(q1);
                q1.Dispose();
                q.Dispose();
                int Sortvalue = optinfo != null ? optinfo.Sortvalue + 1 : 0;
                // The IP is the local host's first IPv4 address, or null if it has none. The user
                // and system fields are null when no current user or system is set.
                var modelinfo = new SysLoginfo()
                {
                    Id = Guid.NewGuid().ToString(),
                    Ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork)?.ToString(),
                    Operationdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    Userid = SystemLoader.CurrentUser?.Id,
                    Username = SystemLoader.CurrentUser?.Realname,
                    Sortvalue = Sortvalue,
                    Operationtype = type,
                    Operationinfo = content,
                    Systemname = SystemLoader.CurrentSystem?.Sysname,
                };
                Insert(modelinfo);
            }
            #endregion

            #region 筛选查询
            /// <summary>
            /// 获取筛选结果
            /// </summary>
            internal async static Task<IReadOnlyList<SysLoginfo>> StrConverterCmp(string filter)
            {
                return await Task.Run(() =>
                {
                    SysLoginfo info = new SysLoginfo();
                    OQL q = new OQL(info);
                    OQLCompare cmp = new OQLCompare(q);
                    OQLCompare finalFilter = null;
                    // An empty or null filter returns every stored entry, with no ordering
                    // applied.
                    if (string.IsNullOrEmpty(filter))
                    {
                        q = q.Select().END;
                        return WelleNo.Utility.Db.DbHelper.QueryList<SysLoginfo>(q);
                    }
                    // Square brackets are removed, and the text is split into clauses on the word
                    // "and" in any letter case. All clauses are combined with AND.
                    filter = filter.Replace("[", "").Replace("]", "");
                    // For example, "Username IN ('a') and Operationtype IN ('b')" gives two
                    // clauses. A value that contains the word "and" is split as well.
                    string[] filters = Regex.Split(filter, @"\band\b", RegexOptions.IgnoreCase);
                    // The first clause starts the condition and each further clause is joined with
                    // the & operator, so an entry must match every clause.
                    finalFilter = GetOQLCompare(info, cmp, filters[0]);
                    for (int i = 1; i < filters.Length; i++)
                    {
                        finalFilter = finalFilter & GetOQLCompare(info, cmp, filters[i]);
                    }
                    q = q.Select().Where(finalFilter).END;
                    return WelleNo.Utility.Db.DbHelper.QueryList<SysLoginfo>(q);
                });
            }

            /// <summary>
            /// 获取OQLCompare筛选
            /// </summary>
            private static OQLCompare GetOQLCompare(SysLoginfo info, OQLCompare cmp, string filter)
            {
                // A clause is read as space-separated tokens. The first token names the field, the
                // second (the operator word) is not read, and the third is the value list, always
                // compared with IN. The value list must hold no spaces, and a clause with fewer
                // than three tokens throws IndexOutOfRangeException, which GetFilterDataEvent
                // shows as an error.
                string[] tempFilter = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int index = tempFilter[0].LastIndexOf('.');
                // Only the text after the last dot is used, so "Sysloginfo.Username" and
                // "Username" both name the Username field.
                string fieldInfo = tempFilter[0].Substring(index + 1);
                // Parentheses and quotes become spaces, and the values are split on commas and
                // trimmed. For example, "('x','y')" yields the two values "x" and "y".
                string[] tempCompares = tempFilter[2].Replace('(', ' ').Replace(')', ' ').Replace('\'', ' ').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
                // The values are passed as strings, whatever the field's type.
                return cmp.Comparer<object>(info[fieldInfo], OQLCompare.CompareType.IN, tempCompares);
            }
            #endregion
        }
        #endregion
    }
}
