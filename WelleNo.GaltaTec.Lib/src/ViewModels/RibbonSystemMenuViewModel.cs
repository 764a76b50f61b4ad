/*
 * Backs the ribbon's system menu. The two language commands switch the UI language, store it under
 * App:Language in the appsettings.json setting source, relabel the map page's three base-map check
 * boxes and switch the base map to that language. The constructor fills CoorList from the
 * CoordinateSystems folder. CoorChanged applies the .prj file named by CoorSelected to the map
 * control. OnMapMouseMove writes the map's current spatial reference name back into CoorSelected,
 * so the selection keeps following the map.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Utility.EditTool;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Controls;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    internal class RibbonSystemMenuViewModel : ViewModelBase
    {
        private readonly ILocalization localization;
        private readonly ISetting setting;
        /// <summary>
        /// Holds a file name without extension; CoorChanged appends ".prj" to find the projection
        /// file.
        /// </summary>
        private string coorSelected;
        /// <summary>
        /// Semicolon-joined names, e.g. files A.prj and B.prj give "A;B".
        /// </summary>
        private string coorList;

        /// <summary>
        /// The expression-bodied property builds a new command object on every read.
        /// </summary>
        public DelegateCommand ChangeToChineseCommand
            => new DelegateCommand(() =>
            {
                // The localization must change first so that the GetString calls below return
                // Chinese text.
                localization.ChangeLocalization("zh-CN");
                // 设置默认语言
                setting
                   .Sources
                   .FirstOrDefault(p => p.Source.ToString().EndsWith("appsettings.json", StringComparison.OrdinalIgnoreCase))
                   .Set("App:Language", "zh-CN");

                // Without a map page the labels and base map are left alone, although the language
                // and setting are already saved.
                var page = AppHost.Current.PluginProvider.Get<MapControlPage>();
                if (page is null)
                {
                    return;
                }

                page.imageCheckBox.Content = localization.GetString("ImageString");
                page.terrainCheckBox.Content = localization.GetString("TerrainString");
                page.altitudeCheckBox.Content = localization.GetString("VectorString");

                BaseMapHelper.ConvertMapToChinese();
            });

        /// <summary>
        /// Mirrors ChangeToChineseCommand with "en" and the English base map.
        /// </summary>
        public DelegateCommand ChangeToEnglishCommand
            => new DelegateCommand(() =>
            {
                localization.ChangeLocalization("en");
                // 设置默认语言
                setting
                   .Sources
                   .FirstOrDefault(p => p.Source.ToString()
                   .EndsWith("appsettings.json", StringComparison.OrdinalIgnoreCase))
                   .Set("App:Language", "en");

                var page = AppHost.Current.PluginProvider.Get<MapControlPage>();
                if (page is null)
                {
                    return;
                }

                page.imageCheckBox.Content = localization.GetString("ImageString");
                page.terrainCheckBox.Content = localization.GetString("TerrainString");
                page.altitudeCheckBox.Content = localization.GetString("VectorString");


                BaseMapHelper.ConvertMapToEnglish();
            });

        public RibbonSystemMenuViewModel(ILocalization localization,
                                         ISetting setting)
        {
            this.localization = localization;
            this.setting = setting;           
            // Every file in the folder is listed whatever its extension, and only the last
            // extension is stripped; Directory.GetFiles throws if the folder does not exist.
            List<string> coorNameList = new List<string>(Directory.GetFiles(Path.Combine(PathHelper.GetCurrentRootPath(), "CoordinateSystems")).Select(p => Path.GetFileNameWithoutExtension(p)));

            CoorList = string.Join(";", coorNameList);     
           
        }
        public string CoorSelected
        {
            get => coorSelected;
            set
            {
                coorSelected = value;
                RaisePropertyChanged(nameof(CoorSelected));
            }
        }

        public string CoorList
        {
            get => coorList;
            set
            {
                coorList = value;
                RaisePropertyChanged(nameof(CoorList));
            }
        }

        public void CoorChanged(object sender, RoutedEventArgs e)
        {
            // The spatial reference is not changed during an edit session; with no editor (null)
            // the check fails and the change goes ahead.
            if (EditManager.EngineEditor?.EditState == esriEngineEditState.esriEngineStateEditing)
            {
                return;
            }
            var mapcontrolPage = AppHost.Current.PluginProvider.Get<MapControlPage>();
            string path = Path.Combine(PathHelper.GetCurrentRootPath(), "CoordinateSystems\\" + CoorSelected + ".prj");
            // With no matching file, for example when CoorSelected is null, the map is left
            // unchanged.
            if (File.Exists(path))
            {
                mapcontrolPage.MapControl.SpatialReference = CoorTransformUtility.GetSpatialReferenceByFile(path);

                // Redraws the map in the new projection.
                mapcontrolPage.MapControl.Refresh();

            }

        }

        public void OnMapMouseMove(object sender, object e)
        {
            if (sender is AxMapControl mapControl)
            {
                // A map without a spatial reference sets CoorSelected to null, and every mouse
                // move raises a change notification.
                CoorSelected = mapControl.SpatialReference?.Name;
            }
        }
    }
}
