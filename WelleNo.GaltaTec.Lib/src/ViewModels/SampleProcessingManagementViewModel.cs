/*
 * Manages sample processing. Init loads every SampleAll record, counts the total and processed
 * (ynprocess "2") samples, and lists the unprocessed ones (ynprocess "0") in UnSamples.
 * ReportGeneratorCommand turns the ticked UnSamples into new SampleProcessing rows.
 * InStorageCommand stamps those rows with project, user and date, marks the matching samples
 * processed, stores the rows and runs Init again. SaveCommand fills a Word template from the same
 * rows into the project folder. The record list cached by Init is shared by
 * NumberOfPreprocessedSamples and InStorageCommand.
 */
using DevExpress.Mvvm;
using WelleNo.Business.Service;
using WelleNo.Controls;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    [Obsolete("该模块迁移至WEB端")]
    public class SampleProcessingManagementViewModel : ViewModelBase
    {
        public int CountOfSampleAll { get; private set; }
        /// <summary>
        /// Created by the first Init and afterwards only cleared and refilled, so bound views keep
        /// the same instance.
        /// </summary>
        public ObservableCollection<CheckModel> UnSamples { get; private set; }
        public int CountOfProcessedSamples { get; private set; }
        public string RatioOfProcessedSamples { get; private set; }

        private ISampleProcessing checkGeocheprocess;
        private IService<SampleAll> sampleAll;
        private IDocumentBuilder<CheckGeocheprocessWordOutputModel> documentBuilder;
        public ObservableCollection<SampleProcessing> CheckGeocheprocesses { get; } = new ObservableCollection<SampleProcessing>();
        private int numberOfPreprocessedSamples;
        public int NumberOfPreprocessedSamples
        {
            get => numberOfPreprocessedSamples;
            set
            {
                // Rebuilds UnSamples from the cached list with every row ticked, and a value of 0
                // or less keeps all rows. For example, 5 with 8 unprocessed samples lists the
                // first 5 as "1" to "5".
                if (numberOfPreprocessedSamples != value)
                {
                    numberOfPreprocessedSamples = value;
                    UnSamples.Clear();
                    // Ids are one-based positions counted after the filter.
                    var items = list.Where(p => p.ynprocess == "0").Select((p, i) => new CheckModel() { IsChecked = true, Id = (i + 1).ToString(), Content = p.sample_id });
                    if (numberOfPreprocessedSamples > 0)
                    {
                        items = items.Take(numberOfPreprocessedSamples);
                    }
                    items.ForEach(p => UnSamples.Add(p));
                }
            }
        }

        IReadOnlyList<SampleAll> list;
        public string User { get; set; }
        public IReadOnlyList<string> Users { get; }

        public SampleProcessingManagementViewModel(ISampleProcessing checkGeocheprocess, IService<SampleAll> sampleAll, IUserManagement userManagement, IDocumentBuilder<CheckGeocheprocessWordOutputModel> documentBuilder)
        {
            this.checkGeocheprocess = checkGeocheprocess;
            this.sampleAll = sampleAll;
            this.documentBuilder = documentBuilder;
            // The user names are read once, at construction.
            Users = userManagement.GetAll().Select(p => p.UserName).ToList();

            Init();
        }

        private void Init()
        {
            list = sampleAll.GetAll();
            CountOfSampleAll = list.Count;
            CountOfProcessedSamples = list.Where(p => p.ynprocess == "2").Count();
            // Integer division truncates: 2 of 3 gives 200/3 = 66, so "66%". Zero samples gives
            // "0%" with no division.
            RatioOfProcessedSamples = (CountOfSampleAll == 0 ? 0 : CountOfProcessedSamples * 100 / CountOfSampleAll).ToString() + "%";
            // Unlike the NumberOfPreprocessedSamples setter, these rows start unticked.
            var tempSamples = list.Where(p => p.ynprocess == "0").Select((p, i) => new CheckModel() { Id = (i + 1).ToString(), Content = p.sample_id }).ToObservableCollection();
            if (UnSamples is null)
            {
                UnSamples = tempSamples;
            }
            else
            {
                UnSamples.Clear();
                tempSamples.ForEach(p => UnSamples.Add(p));
            }

            // These counts have no notifying setters, so the notifications are raised here by
            // hand.
            RaisePropertyChanged(nameof(CountOfSampleAll));
            RaisePropertyChanged(nameof(CountOfProcessedSamples));
            RaisePropertyChanged(nameof(RatioOfProcessedSamples));
        }

        public DelegateCommand ReportGeneratorCommand => new DelegateCommand(() =>
        {
            CheckGeocheprocesses.Clear();

            // LdNo numbers the ticked samples only, starting at 1, and each run assigns new Guid
            // IDs.
            UnSamples.Where(p => p.IsChecked)
            .Select((p, i) => new SampleProcessing() { LdNo = i + 1, ID = Guid.NewGuid().ToString(), SampleId = p.Content })
            .ForEach(p => CheckGeocheprocesses.Add(p));
        });

        public DelegateCommand InStorageCommand => new DelegateCommand(() =>
        {
            // Settings come from the last project record; with no record the sheet name is left
            // empty.
            var projectInfo = AppHost.Current.PluginProvider.Get<IProjectManagement>().GetAll().LastOrDefault();

            CheckGeocheprocesses.ForEach(p =>
            {
                p.quadrangle_name = projectInfo?.Workarea_name;
                p.acceptor = SystemLoader.CurrentUser.Realname;
                p.Process_date = DateTime.Now;
                p.processor = User;

                // Matches against the cached list. A row with no matching sample is still stored,
                // but no sample is updated for it.
                var item = list.FirstOrDefault(i => i.sample_id == p.SampleId);

                if(item != null)
                {
                    item.ynprocess = "2";
                    sampleAll.Update(item);
                }
            });

            // Rows for which Add returns false are passed to Update.
            CheckGeocheprocesses.Where(p => !checkGeocheprocess.Add(p)).ForEach(p => checkGeocheprocess.Update(p));

            // Reloads the data so samples now marked "2" drop out of UnSamples.
            // CheckGeocheprocesses is not cleared.
            Init();
        });

        public DelegateCommand<Window> SaveCommand => new DelegateCommand<Window>(async (w) =>
        {
            // Each exit path below (no folder, failure, success) closes this waiting indicator.
            WaitHelper.StartWaiting();
            var projectInfo = AppHost.Current.PluginProvider.Get<IProjectManagement>().GetAll().LastOrDefault();
            // With no project folder the window closes without writing anything.
            if(projectInfo?.Folder is null)
            {
                WaitHelper.CloseWaiting();
                w.Close();
                return;
            }

            var mode = new CheckGeocheprocessWordOutputModel()
            {
                FrameName = projectInfo.Workarea_name,
                Acceptor = SystemLoader.CurrentUser.Realname,
                Processdate = DateTime.Now.ToString("yyyy年MM月dd日"),
                Processor = User,
                Source = CheckGeocheprocesses
            };

            // The template is read from a "templates" folder under the application's base
            // directory.
            var templateFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates", "土地质量地球化学调查样品野外初步加工登记表.docx");
            // The file name carries the current date as yyyyMMdd, so saving twice on one day
            // targets the same file.
            var saveFullFileName = Path.Combine(projectInfo.Folder, "样品加工/样品加工_" + DateTime.Now.ToString("yyyyMMdd") + "（未填写）.docx");

            try
            {
                await documentBuilder
                    .FillData(mode)
                    .SetTemplate(templateFile)
                    .Build()
                    .WriteAsync(saveFullFileName);
            }
            catch (Exception ex)
            {
                // On failure the window stays open after the error message is shown.
                WaitHelper.CloseWaiting();
                MessageService.ShowError(ex.Message);
                return;
            }

            WaitHelper.CloseWaiting();
            w.Close();
        });
    }
}
