/*
 * A view model for a list of data exchange tasks. The constructor runs a remote database check
 * through DataExchangeHelper, fills Dbs with the names of SqlServer data sources, and loads every
 * DataExchange record into Tasks, newest upload first, with a row number and a display label for
 * each. It also builds WorkNames from the work areas found. Commands then reload or filter that
 * list, open a task page to create or view a task, and delete a task along with its related rows.
 * Tasks and WorkNames are shared state, rebuilt by the constructor, QueryCommand and ResetCommand.
 */
using DevExpress.Mvvm;
using WelleNo.DbModels;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.ViewModels;

public class DataExchangeViewModel : ViewModelBase
{
    private string targetDb;

    public string TargetDb
    {
        get => targetDb;
        set => SetProperty(ref targetDb, value, nameof(TargetDb), () => RaisePropertiesChanged(nameof(TargetDb)));
    }

    private DateTime startTime;

    public DateTime StartTime
    {
        get => startTime;
        set
        {
            // Truncating to midnight makes the lower query bound cover the whole first day, so a
            // pick of 14:30 becomes 00:00:00 of that date.
            value = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
            SetProperty(ref startTime, value, nameof(StartTime), () => RaisePropertiesChanged(nameof(StartTime)));
        }
    }

    private DateTime endTime;

    public DateTime EndTime
    {
        get => endTime;
        set
        {
            // Moving the time to 23:59:59 makes the upper bound cover the chosen day, so setting
            // both dates to DateTime.Now selects the current day.
            value = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
            SetProperty(ref endTime, value, nameof(EndTime), () => RaisePropertiesChanged(nameof(EndTime)));
        }
    }

    private string selectedWorkName;

    public string SelectedWorkName
    {
        get => selectedWorkName;
        set => SetProperty(ref selectedWorkName, value, nameof(SelectedWorkName), () => RaisePropertiesChanged(nameof(SelectedWorkName)));
    }

    private DataExchange selectedTask;

    public DataExchange SelectedTask
    {
        get => selectedTask;
        set => SetProperty(ref selectedTask, value, nameof(SelectedTask), () => RaisePropertiesChanged(nameof(SelectedTask)));
    }

    public ILocalization Localization { get; }
    public List<string> Dbs { get; } = new List<string> { };

    public List<string> WorkNames { get; set; } = new List<string> { };

    public ObservableCollection<DataExchange> Tasks { get; set; } = new ObservableCollection<DataExchange> { };

    public DataExchangeViewModel(ILocalization localization,
        IService<DataExchange> dataTransfer,
        IPluginCollection plugins,
        IService<SysDatasource> dbService,
        IUserManagement userService,
        IService<WebTeamItem> teamItem,
        IService<DataExchangeCheck> checkService,
        IDocumentBuilder<ObservableCollection<DataCheckModel>> document)
    {
        this.Localization = localization;
        ExchangeService = dataTransfer;
        Plugins = plugins;
        DbService = dbService;
        UserService = userService;
        TeamService = teamItem;
        CheckService = checkService;
        Document = document;
        // If the helper returns false, construction stops here, leaving Dbs, Tasks and WorkNames
        // empty, TargetDb null and both dates at their default.
        if (!DataExchangeHelper.SetRemoteDatabaseDefault(DbService)) return;
        DbService.Get(p => p.Dbtype == "SqlServer").ToList().ForEach(p => Dbs.Add(p.Datasourcename));
        TargetDb = Dbs?.FirstOrDefault();
        EndTime = StartTime = DateTime.Now;
        // The indexed ForEach gives a zero-based position, so XhId is a 1-based row number in
        // newest-first order.
        ExchangeService.GetAll().OrderByDescending(p => p.upload_time).ForEach((p, i) =>
        {
            p.XhId = i + 1;
            ConverterBoolTochar(ref p);
            Tasks.Add(p);
            if (!WorkNames.Contains(p.workarea_name)) WorkNames.Add(p.workarea_name);
        });
        // The localized "all" entry is appended after the loop so that it is last, and
        // LastOrDefault then selects it as the default.
        WorkNames.Add(Localization.GetString("AllString"));
        SelectedWorkName = WorkNames.LastOrDefault();
    }

    public DelegateCommand NewTaskCommand => new DelegateCommand(() =>
    {
        // A null task opens the page for creating a task.
        var page = new DataExchangeTaskPage(this, null);
        (page.DataContext as DataExchangeTaskViewModel).TaskChanged += (s, e) =>
       {
           // A new task is added to the list only when the page raises a non-null task and
           // ExchangeService.Add returns true. Its number is Count + 1, and it goes at the end of
           // the list rather than in upload-time order.
           if (e != null)
           {
               if (ExchangeService.Add(e))
               {
                   e.XhId = Tasks.Count + 1;
                   ConverterBoolTochar(ref e);
                   Tasks.Add(e);
                   Controls.WaitHelper.CloseWaiting();
                   MessageService.ShowMessage(Localization.GetString("UploadSucceedString"));
               }
           }
       };
        page.ShowDialog();
    });

    public DelegateCommand QueryCommand => new DelegateCommand(() =>
    {
        Tasks?.Clear();
        // Choosing the localized "all" entry filters by date range only. Any other entry also
        // requires an exact work area name match.
        if (SelectedWorkName == Localization.GetString("AllString"))
        {
            ExchangeService.Get(p => p.upload_time >= StartTime && p.upload_time <= EndTime).OrderByDescending(p => p.upload_time)
            .ForEach((p, i) =>
            {
                p.XhId = i + 1;
                ConverterBoolTochar(ref p);
                Tasks.Add(p);
                // Work names found by the query are appended after the "all" entry, which stays
                // where it was.
                if (!WorkNames.Contains(p.workarea_name)) WorkNames.Add(p.workarea_name);
            });
        }
        else
        {
            ExchangeService.Get(p => p.upload_time >= StartTime && p.upload_time <= EndTime && p.workarea_name == SelectedWorkName).OrderByDescending(p => p.upload_time)
            .ForEach((p, i) =>
            {
                p.XhId = i + 1;
                ConverterBoolTochar(ref p);
                Tasks.Add(p);
                if (!WorkNames.Contains(p.workarea_name)) WorkNames.Add(p.workarea_name);
            });
        }
    });


    public DelegateCommand ResetCommand => new DelegateCommand(() =>
    {
        EndTime = StartTime = DateTime.Now;
        // The selection is cleared before the lists are emptied, then rebuilt exactly as in the
        // constructor.
        SelectedWorkName = null;
        Tasks?.Clear();
        WorkNames?.Clear();
        ExchangeService.GetAll().OrderByDescending(p => p.upload_time)
       .ForEach((p, i) =>
       {
           p.XhId = i + 1;
           ConverterBoolTochar(ref p);
           Tasks.Add(p);
           if (!WorkNames.Contains(p.workarea_name)) WorkNames.Add(p.workarea_name);
       });
        WorkNames.Add(Localization.GetString("AllString"));
        SelectedWorkName = WorkNames.LastOrDefault();
    });

    public DelegateCommand ViewCommand => new DelegateCommand(() =>
    {
        DataExchangeHelper.SetRemoteDatabaseDefault(DbService);
        // process_team is saved before the page opens and written back on Closed, so changes the
        // page makes to that field are discarded on the shared SelectedTask.
        if (SelectedTask == null) return;
        var code = SelectedTask.process_team;
        var page = new DataExchangeTaskPage(this, SelectedTask);
        page.Closed += (s, e) => SelectedTask.process_team = code;
        page.ShowDialog();
    });

    public DelegateCommand DeleteTaskCommand => new DelegateCommand(() =>
    {
        DataExchangeHelper.SetRemoteDatabaseDefault(DbService);
        // A task with receive_status 1 cannot be deleted.
        if (SelectedTask == null || SelectedTask.receive_status == 1) return;
        // A table name's index in ExchangeTableNames is used to pick its service from
        // DataServices, so the two sequences must stay in the same order.
        var tables = new DataExchangeHelper().ExchangeTableNames;
        var types = new DataExchangeHelper().DataServices;
        foreach (var item in CheckService.Get(p => p.storage_id == SelectedTask.id))
        {
            var dtservice = tables.IndexOf(item.table_name);
            dynamic service = AppHost.Current.PluginProvider.Get(types[dtservice]);
            // Every row of the table service is loaded and filtered in memory, and only this
            // task's rows with receive_status 0 are deleted. Each check record is deleted after
            // its rows, and the task itself is deleted last.
            foreach (dynamic data in service.GetAll())
            {
                if (data.storage_id == SelectedTask.id && data.receive_status == 0)
                    service.Delete(data);
            }
            CheckService.Delete(item);
        }
        ExchangeService.Delete(SelectedTask);
        // Removing the task does not renumber XhId on the remaining rows.
        Tasks.Remove(SelectedTask);
    });

    private void ConverterBoolTochar(ref DataExchange p)
    {
        // RepeatProcessing "0" maps to the overwrite label, and any other value, null included,
        // maps to the skip label.
        if (p.RepeatProcessing == "0")
            p.CharRepeatProcessing = Localization.GetString("OverwriteSameString");
        else
            p.CharRepeatProcessing = Localization.GetString("SkipSameString");
    }

    public IService<DataExchangeCheck> CheckService { get; }
    public IService<DataExchange> ExchangeService { get; }
    public IPluginCollection Plugins { get; }
    public IService<SysDatasource> DbService { get; }
    public IUserManagement UserService { get; }
    public IService<WebTeamItem> TeamService { get; }
    public IDocumentBuilder<ObservableCollection<DataCheckModel>> Document { get; }
}
