/*
 * Drives a sample-processing check screen. Choosing a status (all, processing, processed) reloads
 * AllSamples from the SampleAll service, filtered on ynprocess. The first unfiltered load also
 * computes the totals and the processed ratio. SelectCommand ticks the samples whose IDs fall in
 * the inclusive StartSampleId–EndSampleId range and reports their count and percentage, while
 * ChangeChecked ticks the first N rows instead. The constructor must build Status before it sets
 * SelectedStatus, because the setter loads samples by looking up the value's position in Status.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    internal class SampleProcessingCheckViewModel : ViewModelBase
    {
        private string selectedStatus;
        private string countOfCheck;
        private string ratioOfCheck;

        public string[] CheckLevels { get; }
        public string SelectedCheckLevel { get; set; }
        /// <summary>
        /// Position matters: index 0 is all, 1 maps to ynprocess "1", 2 maps to ynprocess "2".
        /// </summary>
        public List<string> Status { get; }
        public string SelectedStatus
        {
            get => selectedStatus;
            set
            {
                // The samples are reloaded before the field is stored, on every assignment, even
                // when the value is unchanged.
                SelecteSamples(value);
                SetProperty(ref selectedStatus, value, nameof(SelectedStatus), () => RaisePropertiesChanged("SelectedStatus"));
            }
        }
        /// <summary>
        /// Stays empty until the first unfiltered load fills it, and SelecteSamples treats it being
        /// empty as the cue to compute the totals.
        /// </summary>
        public string SumOfSamles { get; set; }
        public string CountOfProcessingSamples { get; set; }
        public string CountOfProcessedSamples { get; set; }
        public string RatioOfProcessedSample { get; set; }

        public string CountOfCheck
        {
            get => countOfCheck;
            set => SetProperty(ref countOfCheck, value, nameof(CountOfCheck), () => RaisePropertiesChanged("CountOfCheck"));
        }
        public string RatioOfCheck
        {
            get => ratioOfCheck;
            set => SetProperty(ref ratioOfCheck, value, nameof(RatioOfCheck), () => RaisePropertiesChanged("RatioOfCheck"));
        }
        public ObservableCollection<SampleModel> AllSamples { get; set; }= new ObservableCollection<SampleModel>();
        public string StartSampleId { get; set; }
        public string EndSampleId { get; set; }

        private IService<SampleAll> SampleAllService { get; }
        private ILocalization Localization { get; }

        public SampleProcessingCheckViewModel(IService<SampleAll> sampleAll, ILocalization localization)
        {
            SampleAllService = sampleAll;
            Localization = localization;

            CheckLevels = new string[]
            {
                Localization.GetString("SecondLevelQualityCheckString"),
                Localization.GetString("ThreeLevelQualityCheckString")
            };

            // Defaults to the second-level check entry.
            this.SelectedCheckLevel = this.CheckLevels.FirstOrDefault();

            Status = new List<string>() { Localization.GetString("AllString"), Localization.GetString("ProcessingString"), Localization.GetString("ProcessedString") };

            // Sets the status to "all", which triggers the first load: index 0 leads to GetAll and
            // the totals branch.
            this.SelectedStatus = this.Status.FirstOrDefault();

        }

        public DelegateCommand SelectCommand => new DelegateCommand(() =>
        {
            int countOfSelected = 0;
            foreach (var item in AllSamples)
            {
                // Ordinal, case-insensitive and inclusive at both ends. IDs compare character by
                // character, so with start "S1" and end "S3" the ID "S25" is selected.
                if (string.Compare(item.SampleId, StartSampleId, StringComparison.OrdinalIgnoreCase) >= 0
                    && string.Compare(item.SampleId, EndSampleId, StringComparison.OrdinalIgnoreCase) <= 0)
                {
                    item.IsChecked = true;
                    countOfSelected++;
                }
                else
                {
                    item.IsChecked = false;
                }            
            }

            CountOfCheck = countOfSelected.ToString();
            // Percentage with two decimals, e.g. 3 ticked of 8 gives "37.50".
            RatioOfCheck = (countOfSelected * 100d / AllSamples.Count).ToString("#0.00");

        });

        public DelegateCommand GenerateCommand => new DelegateCommand(() =>
        {
        });

        public DelegateCommand StorageCommand => new DelegateCommand(() =>
        {
        });

        public DelegateCommand SaveCommand => new DelegateCommand(() =>
        {
        });


        /// <summary>
        /// Ticks rows 0 to count-1 and clears the rest, so count must not exceed AllSamples.Count.
        /// For example, a count of 2 over 5 rows ticks rows 0–1 and clears rows 2–4.
        /// </summary>
        public void ChangeChecked(int count)
        {
            for(int i = 0; i < count; i++)
            {
                AllSamples[i].IsChecked = true;
            }

            for(int i = count; i < AllSamples.Count; i++)
            {
                AllSamples[i].IsChecked = false;
            }
        }

        private void SelecteSamples(string status)
        {
            // A status not in the list gives -1 and falls to the default case, which loads all
            // samples.
            int pos = Status.FindIndex(p => p == status);
            string pStatus = null;
            switch (pos)
            {
                case 1:
                    pStatus = "1";
                    break;
                case 2:
                    pStatus = "2";
                    break;
                default:
                    pStatus = null;
                    break;
            }
            // A null pStatus means no filter; otherwise only records whose ynprocess equals the
            // code are fetched.
            var samples = string.IsNullOrEmpty(pStatus) ? SampleAllService.GetAll() : SampleAllService.Get(p => p.ynprocess == pStatus);
            AllSamples.Clear();
            // The totals are computed only on an "all" selection while SumOfSamles is still empty,
            // so later "all" selections take the plain load below.
            if (string.IsNullOrEmpty(pStatus) && string.IsNullOrEmpty(SumOfSamles))
            {
                var countOfSamples = 0.0;
                var countOfProcessingSamples = 0.0;
                var countOfProcessdedSamples = 0.0;

                if (samples != null)
                {
                    int c = 0;
                    foreach (var item in samples)
                    {
                        // Records whose ynprocess is neither "1" nor "2" count toward the total
                        // only.
                        if (item.ynprocess == "1")
                        {
                            countOfProcessingSamples++;
                        }
                        else if (item.ynprocess == "2")
                        {
                            countOfProcessdedSamples++;
                        }

                        // Id is the zero-based load position, not a database key.
                        AllSamples.Add(new SampleModel(Localization) { IsChecked = false, Id = c, SampleId = item.sample_id, Status = item.ynprocess });
                        c++;
                    }
                    countOfSamples = c;
                }

                SumOfSamles = countOfSamples.ToString();
                CountOfProcessedSamples = countOfProcessdedSamples.ToString();
                CountOfProcessingSamples = countOfProcessingSamples.ToString();

                // E.g. 3 processed of 12 gives (3/12)*100 = "25.00".
                RatioOfProcessedSample = ((countOfProcessdedSamples / countOfSamples) * 100).ToString("#0.00");


                return;
            }

            if (samples != null)
            {
                int c = 0;
                foreach (var item in samples)
                {
                    AllSamples.Add(new SampleModel(Localization) { IsChecked = false, Id = c, SampleId = item.sample_id, Status = item.ynprocess });
                    c++;
                }
            }
            else
            {
                AllSamples = new ObservableCollection<SampleModel>();
            }
        }
    }
}
