/*
 * Loads system log records from the log service and pages them in memory: LogInfos holds every
 * loaded record, and TempInfos holds only the current page's slice. Records are loaded in the
 * constructor and again on each filter, in both cases only when a database connection is
 * configured. Both continuations run on the synchronization context captured when they are set up,
 * so the collections change on that thread. Every page command rebuilds the slice from CurrentPage
 * and DisplayNumber, so these two values and AllPages must stay consistent after a reload or a
 * page-size change.
 */
namespace WelleNo.Business.ViewModel
{
    using DevExpress.Mvvm;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Extension;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using WelleNo.Business.Model;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using WelleNo.Business.View;
    using WelleNo.Utility.Db;


    public class SystemLogViewModel : ViewModelBase {

        int _allPages;

        int _currentPage;

        int _displayNumber;

        int _allRecords;

        string _filterText;

        /// <summary>
        /// Every record from the last load or filter; page slices are copied out of it by index.
        /// </summary>
        ObservableCollection<LogInfoModel> _logInfos = new ObservableCollection<LogInfoModel>();

        /// <summary>
        /// Records of the current page only; the commands clear and refill this instance rather
        /// than replacing it.
        /// </summary>
        ObservableCollection<LogInfoModel> _tempInfos = new ObservableCollection<LogInfoModel>();

        /// <summary>
        /// Handed to the export window together with the other two collections; nothing in this
        /// class adds to it.
        /// </summary>
        ObservableCollection<LogInfoModel> _selectItems = new ObservableCollection<LogInfoModel>();

        public SystemLogViewModel() {

            // Without connection info no query is made, and every count stays zero.
            if (DbHelper.DbInfo != null) {
                var temps = Service.SystemLogService.GetLogInfoAsync();
                temps.ContinueWith(r => {
                    r.Result.ForEach(p => LogInfos.Add((LogInfoModel)p));
                    // The page size is set inside the continuation, before the first slice is
                    // taken, and 25 is the first entry of DisplayNumberList.
                    DisplayNumber = 25;
                    LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));

                    // Page count is a ceiling division: 60 records at 25 per page gives 60 / 25 =
                    // 2 with remainder 10, so 3 pages, while 50 records gives exactly 2. Fewer
                    // records than one page, including none, still count as one page.
                    if (LogInfos.Count < DisplayNumber) { AllPages = 1; } else { AllPages = LogInfos.Count % (DisplayNumber) == 0 ? LogInfos.Count / (DisplayNumber) : (LogInfos.Count / (DisplayNumber) + 1); }
                    CurrentPage = 1;
                    // Equals LogInfos.Count after the adds; LastPageEvent uses it as its upper
                    // bound.
                    AllRecords = r.Result.Count;

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public ObservableCollection<LogInfoModel> LogInfos {
            get { return _logInfos; }
            set { _logInfos = value; RaisePropertiesChanged(nameof(LogInfos)); }
        }

        public ObservableCollection<LogInfoModel> TempInfos {
            get { return _tempInfos; }
            set { _tempInfos = value; RaisePropertiesChanged(nameof(TempInfos)); }
        }

        public ObservableCollection<LogInfoModel> SelectItems {
            get { return _selectItems; }
            set {
                _selectItems = value;
                RaisePropertiesChanged(nameof(SelectItems));
            }
        }

        public int AllPages {
            get { return _allPages; }
            set { _allPages = value; RaisePropertiesChanged(nameof(AllPages)); }
        }

        public int CurrentPage {
            get { return _currentPage; }
            set { _currentPage = value; RaisePropertiesChanged(nameof(CurrentPage)); }
        }

        public int DisplayNumber {
            get { return _displayNumber; }
            set { _displayNumber = value; RaisePropertiesChanged(nameof(DisplayNumber)); }
        }

        public List<int> DisplayNumberList { get { return new List<int> { 25, 50, 100, 200 }; } }

        public int AllRecords {
            get { return _allRecords; }
            set { _allRecords = value; RaisePropertiesChanged(nameof(AllRecords)); }
        }

        public string FilterText {
            get { return _filterText; }
            set { _filterText = value; RaisePropertiesChanged(nameof(FilterText)); }
        }

        public ICommand FirstPageCommand { get { return new DelegateCommand(FirstPageEvent); } }

        public ICommand LastPageCommand { get { return new DelegateCommand(LastPageEvent); } }

        public ICommand PreviousPageCommand { get { return new DelegateCommand(PreviousPageEvent); } }

        public ICommand NextPageCommand { get { return new DelegateCommand(NextPageEvent); } }

        public ICommand CurrentPageChangedCommand { get { return new DelegateCommand(CurrentPageChangedEvent); } }

        public ICommand DisplayNumberChangedCommand { get { return new DelegateCommand(DisplayNumberChangedEvent); } }

        public ICommand GetFilterDataCommand { get { return new DelegateCommand(GetFilterDataEvent); } }

        public ICommand ExportLogCommand { get { return new DelegateCommand(ExportLogEvent); } }

        public void FirstPageEvent() {
            // With more than one page, LogInfos holds more records than DisplayNumber, so the
            // unchecked loop below stays in range.
            if (CurrentPage == 1 || AllPages == 1) { return; }
            CurrentPage = 1;
            TempInfos.Clear();
            for (var i = 0; i < DisplayNumber; i++) {
                TempInfos.Add(LogInfos[i]);
            }
        }

        public void LastPageEvent() {
            if (CurrentPage == AllPages) { return; }
            CurrentPage = AllPages;
            // Start index of the last page: with 3 pages of 25 it is 50, and the loop copies up to
            // AllRecords - 1, so 60 records leave 10 on this page.
            var i = DisplayNumber * (AllPages - 1);
            TempInfos.Clear();
            for (var j = i; j < AllRecords; j++) {
                TempInfos.Add(LogInfos[j]);
            }
        }

        public void PreviousPageEvent() {
            if (CurrentPage == 1) { return; }
            CurrentPage--;
            // CurrentPage is already decremented, so going from page 3 to 2 at 25 per page copies
            // indexes 25 to 49.
            var i = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (var j = i; j < i + DisplayNumber; j++) {
                TempInfos.Add(LogInfos[j]);
            }
        }

        public void NextPageEvent() {
            if (CurrentPage == AllPages) { return; }
            CurrentPage++;
            var i = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (var j = i; j < i + DisplayNumber; j++) {
                // Stops early on a short last page: from page 2 to 3 with 60 records, i is 50 and
                // the loop returns at j = 60 after 10 items.
                if (j > LogInfos.Count - 1) { return; }
                TempInfos.Add(LogInfos[j]);

            }
        }

        public void CurrentPageChangedEvent() {
            // CurrentPage has already been changed when this runs, so only the slice is rebuilt.
            var i = DisplayNumber * (CurrentPage - 1);
            TempInfos.Clear();
            for (var j = i; j < i + DisplayNumber; j++) {
                if (j > LogInfos.Count - 1) { return; }
                TempInfos.Add(LogInfos[j]);

            }
        }

        public void DisplayNumberChangedEvent() {
            TempInfos.Clear();
            LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));
            // Back to page 1 because the old page number does not map onto the new size; the page
            // count then uses the constructor's ceiling rule.
            CurrentPage = 1;
            if (LogInfos.Count < DisplayNumber) { AllPages = 1; } else { AllPages = LogInfos.Count % (DisplayNumber) == 0 ? LogInfos.Count / (DisplayNumber) : (LogInfos.Count / (DisplayNumber) + 1); }


        }

        public void GetFilterDataEvent() {
            if (DbHelper.DbInfo != null) {
                Service.SystemLogService.StrConverterCmp(FilterText).ContinueWith(r => {
                    // A filter that fails is shown, and the list stays as it was.
                    if (r.IsFaulted) { MessageService.ShowError(r.Exception.GetBaseException().Message); return; }
                    // Both collections are emptied first, so the filtered records never mix with
                    // the old page.
                    LogInfos.Clear();
                    TempInfos.Clear();
                    r.Result.ForEach(p => LogInfos.Add((LogInfoModel)p));
                    LogInfos.Take(DisplayNumber).ForEach(p => TempInfos.Add(p));

                    if (LogInfos.Count < DisplayNumber) { AllPages = 1; } else { AllPages = LogInfos.Count % (DisplayNumber) == 0 ? LogInfos.Count / (DisplayNumber) : (LogInfos.Count / (DisplayNumber) + 1); }
                    CurrentPage = 1;
                    AllRecords = r.Result.Count;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }

        }

        public void ExportLogEvent() {
            // The collections are passed by reference, so the export window works on the current
            // records and page, and Show does not wait for it to close.
            ExportLogPage exportLogPage = new ExportLogPage(LogInfos, TempInfos, SelectItems);
            exportLogPage.Show();
        }
    }
}
