/*
 * Manages the list of stored base maps. The constructor loads every entry from the service into
 * Maps, renames a few known Chinese names to English when the UI language is not Chinese, and
 * selects the first entry. Add and update open the base map dialog. When the dialog reports a
 * confirmed entry, they check for duplicate names and types against Maps, save through the
 * service, and clear the default mark on the other entries if the saved one is marked default,
 * both in the store and in the list. Delete asks for confirmation and then removes the selected
 * entry from both.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 基础底图设置
    /// </summary>
    internal class BaseMapSettingViewModel : ViewModelBase
    {
        private BaseMapInfo selectedMap;
        /// <summary>
        /// 被选择的底图
        /// </summary>
        public BaseMapInfo SelectedMap
        {
            get { return selectedMap; }
            set { SetProperty(ref selectedMap, value, () => RaisePropertiesChanged(nameof(SelectedMap))); }
        }

        /// <summary>
        /// Maps
        /// </summary>
        public ObservableCollection<BaseMapInfo> Maps { get; }

        /// <summary>
        /// BaseMapService
        /// </summary>
        private IService<BaseMapInfo> BaseMapService { get; }

        /// <summary>
        /// Localization
        /// </summary>
        private ILocalization Localization { get; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="baseMapInfo"></param>
        /// <param name="localization"></param>
        public BaseMapSettingViewModel(IService<BaseMapInfo> baseMapInfo, ILocalization localization)
        {
            Localization = localization;
            BaseMapService = baseMapInfo;
            // The renaming below changes these loaded objects in memory only; nothing here writes
            // it back to the store.
            Maps = BaseMapService.GetAll().ToObservableCollection();
            // Any language name containing zh keeps the stored names; for other languages, three
            // known map names and one projection name are replaced with English text.
            if (!localization.CurrentLanguageName.Contains("zh"))
            {
                foreach (var item in Maps)
                {
                    if(item.Name== "影像图")
                    {
                        item.Name = "Image";
                    }
                    else if (item.Name == "地形图")
                    {
                        item.Name = "Terrain";
                    }
                    else if (item.Name == "高程图")
                    {
                        item.Name = "DEM";
                    }
                    if(item.Project== "经纬度投影")
                    {
                        item.Project = "Longitude-latitude projection";
                    }
                }
            }
            // Null when no base maps are stored, which makes update and delete return at once.
            SelectedMap = Maps.FirstOrDefault();
        }

        /// <summary>
        /// 取消数据库中指定底图的默认标记
        /// </summary>
        private void ClearStoredDefault(IEnumerable<BaseMapInfo> maps)
        {
            // IDs are collected first because the argument may be a lazy query over Maps. Fresh
            // rows are then loaded, so each matching stored entry keeps its stored fields and only
            // its default flag changes.
            var ids = maps.Select(m => m.ID).ToList();
            foreach (var stored in BaseMapService.GetAll())
            {
                if (!ids.Contains(stored.ID))
                    continue;
                stored.BoolIfDefault = false;
                BaseMapService.Update(stored);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public DelegateCommand AddCommand => new DelegateCommand(() =>
        {
            // A new dialog is made on each call, and its view model is reached through
            // DataContext, so the page must use BaseMapInfoViewModel as its context.
            var window = new BaseMapInfoPage();
            (window.DataContext as BaseMapInfoViewModel).BaseMapInfoChanged += (s, e) =>
            {
                // An existing entry with the same Name or the same Type rejects the new one, and
                // the window stays open so the user can correct it.
                foreach (var item in Maps)
                {
                    if (item.Name == e.Name)
                    {
                        MessageService.ShowError($"{e.Name} {Localization.GetString("RepeatNameMsgString")}");
                        return;
                    }
                    else if (item.Type == e.Type)
                    {
                        MessageService.ShowError($"{e.Type} {Localization.GetString("RepeatNameMsgString")}");
                        return;
                    }
                }
                // The list changes only after the store accepts the new entry; a failed Add leaves
                // the dialog open.
                if (BaseMapService.Add(e))
                {
                    if (e.BoolIfDefault)
                    {
                        // Maps does not contain the new entry yet, so clearing all of them leaves
                        // only the new entry marked default.
                        ClearStoredDefault(Maps);
                        foreach (var item in Maps)
                        {
                            item.BoolIfDefault = false;
                        }
                    }
                    Maps.Add(e);
                    window.Close();
                }
            };
            window.ShowDialog();
        });

        /// <summary>
        /// 修改
        /// </summary>
        public DelegateCommand UpdateCommand => new DelegateCommand(() =>
        {
            if (SelectedMap == null)
                return;
            // When set, InitialRange is a string such as (100.5,20,110,30), read as left, bottom,
            // right, top: Left 100.5, Bottom 20, Right 110, Top 30. It needs four parts. Invariant
            // culture makes the decimal point a period. The values go onto the selected entry
            // before the dialog copies it.
            var range = SelectedMap.InitialRange;
            if (!string.IsNullOrEmpty(range))
            {
                range = range.TrimStart('(');
                range = range.TrimEnd(')');

                var strValue = range.Split(',').ToArray();

                SelectedMap.Left = Convert.ToDouble(strValue[0], CultureInfo.InvariantCulture);
                SelectedMap.Bottom = Convert.ToDouble(strValue[1], CultureInfo.InvariantCulture);
                SelectedMap.Right = Convert.ToDouble(strValue[2], CultureInfo.InvariantCulture);
                SelectedMap.Top = Convert.ToDouble(strValue[3], CultureInfo.InvariantCulture);
            }
            // The dialog edits a copy, so the selected entry changes only through the replacement
            // below.
            var window = new BaseMapInfoPage(SelectedMap);
            (window.DataContext as BaseMapInfoViewModel).BaseMapInfoChanged += (s, e) =>
            {
                foreach (var item in Maps)
                {
                    // The entry being edited is skipped, so it may keep its own name and type.
                    if (item.ID != e.ID)
                    {
                        if (item.Name == e.Name)
                        {
                            MessageService.ShowError($"{e.Name} {Localization.GetString("RepeatNameMsgString")}");
                            return;
                        }
                        if (item.Type == e.Type)
                        {
                            MessageService.ShowError($"{e.Type} {Localization.GetString("RepeatNameMsgString")}");
                            return;
                        }
                    }
                }
                // Unlike add, the window closes even when Update fails, and the list is left
                // unchanged.
                if (BaseMapService.Update(e))
                {
                    if (e.BoolIfDefault)
                    {
                        // The edited entry is excluded by ID, so its own default mark stays in
                        // both the store and the list.
                        ClearStoredDefault(Maps.Where(m => m.ID != e.ID));
                        foreach (var item in Maps)
                        {
                            if (item.ID == e.ID)
                                continue;
                            item.BoolIfDefault = false;
                        }
                    }
                    // The edited copy takes the old object's position, so the list order is kept;
                    // the selection is then cleared.
                    var index = Maps.IndexOf(SelectedMap);
                    Maps.Remove(SelectedMap);
                    Maps.Insert(index, e);
                    SelectedMap = null;
                }
                window.Close();
            };
            window.ShowDialog();
        });

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand => new DelegateCommand(() =>
        {
            if (SelectedMap == null)
                return;
            // The prompt joins the localized question with the entry's type and name; only a Yes
            // answer goes on to delete.
            if (MessageService.ShowQueryMessage($"{Localization.GetString("ConfirmDeleteString")}{SelectedMap.Type}{SelectedMap.Name} ?") == MessageBoxResult.Yes)
            {
                // The list changes only when the store reports that the delete succeeded.
                if (BaseMapService.Delete(SelectedMap))
                {
                    Maps.Remove(SelectedMap);
                    SelectedMap = null;
                }
            }
        });
    }
}
