/*
 * View model behind a project settings dialog. It fills survey methods and sampling media from the
 * data dictionary, restores the last saved project record, and lets the user choose a root folder
 * and a .db file in its 9SampleDB subfolder. It can also let the user pick map sheets from a
 * polygon layer through SelectTufuTool. ConfirmCommand validates the inputs, builds the project
 * folder, and adds or updates the record. The id and isNewProject fields set by Reflesh decide
 * between Add and Update. Inside Reflesh, SurveyMethod is assigned before the saved media are
 * re-checked, because the SurveyMethod setter rebuilds both media lists.
 */
using PWMIS.Common;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using DevExpress.Mvvm;
using WelleNo.GaltaTec.Lib.Views;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Arcgis.Core.DataServer;
using System.Windows.Forms;
using WelleNo.Utility.Db;
using WelleNo.Arcgis.Core;
using MediaDevices;
using System.Data.SQLite;
using WelleNo.GaltaTec.Lib.Models;
using System.Globalization;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class ProjectManagementViewModel : ViewModelBase
    {
        private readonly IProjectManagement projectService;
        private readonly IDataDictionarySurveyMethods dictionaryService;
        /// <summary>
        /// Layer name of the polygon layer whose features act as map sheets.
        /// </summary>
        private string selectedTufu;
        public string SelectedTufu
        {
            get => selectedTufu;
            set
            {
                SetProperty(ref selectedTufu, value, nameof(SelectedTufu), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedTufu));
                });
                // The layer lookup runs outside the change callback, so assigning a non-blank
                // name, even the current one, re-reads the layer and resets the chosen code and
                // name fields in GetFields.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var map = GlobalUI.MapControlPage.MapControl;
                    tufuLayer = GetLayerByName(map, SelectedTufu) as IFeatureLayer;
                    GetFields();
                }
            }
        }
        /// <summary>
        /// Feature layer resolved from SelectedTufu; GetFields reads its feature class fields.
        /// </summary>
        public IFeatureLayer tufuLayer { get; set; }
        private string tufuNameField;
        public string TufuNameField
        {
            get => tufuNameField;
            set => SetProperty(ref tufuNameField, value, nameof(TufuNameField), () =>
            {
                RaisePropertiesChanged(nameof(TufuNameField));
            });
        }
        private string tufuCodeField;
        public string TufuCodeField
        {
            get => tufuCodeField;
            set => SetProperty(ref tufuCodeField, value, nameof(TufuCodeField), () =>
            {
                RaisePropertiesChanged(nameof(TufuCodeField));
            });
        }
        private string projectName;
        public string ProjectName
        {
            get => projectName;
            set => SetProperty(ref projectName, value, nameof(ProjectName), () =>
            {
                RaisePropertiesChanged(nameof(ProjectName));
            });
        }


        /// <summary>
        /// Selected sheet ids joined with ';', filled by SelectTufuTool_FinishSelectEvent and
        /// stored as Quadrangle_id.
        /// </summary>
        private string sheetnumber = "";
        public string Sheetnumber
        {
            get => sheetnumber;
            set => SetProperty(ref sheetnumber, value, nameof(Sheetnumber), () =>
            {
                RaisePropertiesChanged(nameof(Sheetnumber));
            });
        }

        private string nameofworkarea = "";
        public string Nameofworkarea
        {
            get => nameofworkarea;
            set => SetProperty(ref nameofworkarea, value, nameof(Nameofworkarea), () =>
            {
                RaisePropertiesChanged(nameof(Nameofworkarea));
            });
        }
        private string database;
        /// <summary>
        /// Set while the Database setter is reloading from a newly chosen file, so a nested
        /// assignment to Database during that reload returns early instead of reloading again.
        /// </summary>
        private bool isRefleshDbInfo;
        public string Database
        {
            get => database;
            set => SetProperty(ref database, value, nameof(Database), () =>
            {
                RaisePropertiesChanged(nameof(Database));
                if (isRefleshDbInfo)
                {
                    return;
                }

                // For example, SelectedFolderPath "D:\Proj" and Database "A" give
                // "D:\Proj\9SampleDB\A.db"; nothing is reloaded when that file does not exist.
                var newDbPath = Path.Combine(SelectedFolderPath, "9SampleDB", Database + ".db");
                if (File.Exists(newDbPath))
                {
                    isRefleshDbInfo = true;
                    // Points the shared DbHelper.DbInfo at the chosen SQLite file only while
                    // Reflesh runs, then puts the previous connection info back.
                    var oldDbInfo = DbHelper.DbInfo;
                    DbHelper.DbInfo = new DbConnectInfo
                    {
                        DbPath = newDbPath,
                        DbType = DBMSType.SQLite
                    };
                    // isDatabaseChanged keeps the folder and database the user just picked instead
                    // of overwriting them with the values stored in the loaded record.
                    Reflesh(isDatabaseChanged: true);
                    DbHelper.DbInfo = oldDbInfo;
                    isRefleshDbInfo = false;
                }
            });
        }
        private string implementationUnit;
        public string ImplementationUnit
        {
            get => implementationUnit;
            set => SetProperty(ref implementationUnit, value, nameof(ImplementationUnit), () =>
            {
                RaisePropertiesChanged(nameof(ImplementationUnit));
            });
        }
        private string affiliation;
        public string Affiliation
        {
            get => affiliation;
            set => SetProperty(ref affiliation, value, nameof(Affiliation), () =>
            {
                RaisePropertiesChanged(nameof(Affiliation));
            });
        }

        private string surveyMethod;
        public string SurveyMethod
        {
            get => surveyMethod;
            set => SetProperty(ref surveyMethod, value, nameof(SurveyMethod), () =>
            {
                // Rebuilds both media lists from dictionary rows whose English or local table name
                // equals the method. Main media start checked and auxiliary media start unchecked.
                // Each label is Field when the culture name contains "zh", otherwise EN_Field.
                // This runs only when the value actually changes.
                var items = dictionaryService.GetDataDictionarys();
                MainSamplingMedia.Clear();
                AuxiliarySamplingMedium.Clear();
                items.Where(p => p.DDTableName_EN == SurveyMethod || p.DDTableName == SurveyMethod).ForEach(p =>
                {
                    if (p.IsMain)
                    {
                        MainSamplingMedia.Add(new CheckModel
                        {
                            IsChecked = true,
                            Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? p.Field : p.EN_Field
                        });
                    }
                    else
                    {
                        AuxiliarySamplingMedium.Add(new CheckModel
                        {
                            Content = CultureInfo.CurrentCulture.Name.Contains("zh") ? p.Field : p.EN_Field
                        });
                    }
                });
                RaisePropertiesChanged(nameof(SurveyMethod));
            });
        }

        private bool isSamplingbysheet;
        /// <summary>
        /// Set on the first change of sheet mode, so Clear runs ClearSelectMapTool only after sheet
        /// mode has been switched at least once.
        /// </summary>
        private bool needClear;
        public bool IsSamplingbysheet
        {
            get => isSamplingbysheet;
            set => SetProperty(ref isSamplingbysheet, value, nameof(IsSamplingbysheet), () =>
            {
                // Turning sheet mode on makes SelectTufuTool the current map tool and lists every
                // polygon feature layer. It preselects "map25" when that layer exists and
                // subscribes to the tool's static FinishSelectEvent. Turning it off runs Clear.
                needClear = true;
                if (isSamplingbysheet)
                {
                    var map = IHostExtension.FindControl<MapControlPage>(AppHost.Current).MapControl;
                    SelectTufuTool tool = new SelectTufuTool(map, Localization);
                    tool.OnCreate(null);
                    map.CurrentTool = tool;
                    var layers = GlobalUI.GetAllLayers();
                    TufuItemsSource.Clear();
                    foreach (var layer in layers)
                    {
                        if (layer is IFeatureLayer featureLayer)
                        {
                            if (featureLayer.FeatureClass?.ShapeType == esriGeometryType.esriGeometryPolygon)
                            {
                                TufuItemsSource.Add(layer.Name);
                            }
                        }
                    }
                    if (TufuItemsSource.Contains("map25"))
                    {
                        SelectedTufu = "map25";
                    }
                    SelectTufuTool.FinishSelectEvent += SelectTufuTool_FinishSelectEvent;
                }
                else
                {
                    Clear();
                }
                RaisePropertiesChanged(nameof(SurveyMethod));
            });
        }

        /// <summary>
        /// Receives the sheet ids chosen on the map and joins them, e.g. ["A1","B2"] becomes
        /// "A1;B2". Outside sheet mode, or with an empty list, Sheetnumber keeps its previous
        /// value.
        /// </summary>
        private void SelectTufuTool_FinishSelectEvent(object sender, List<string> e)
        {
            if (IsSamplingbysheet)
            {
                if (e.Count > 0)
                {
                    Sheetnumber = e.Aggregate((x, y) =>
                    {
                        return x + ";" + y;
                    });
                }
            }
        }

        /// <summary>
        /// Removes the current map tool and unsubscribes from FinishSelectEvent. A COMException
        /// raised while clearing the map selection is caught and ignored.
        /// </summary>
        public void Clear()
        {
            var map = IHostExtension.FindControl<MapControlPage>(AppHost.Current).MapControl;
            map.CurrentTool = null;
            SelectTufuTool.FinishSelectEvent -= new EventHandler<List<string>>(SelectTufuTool_FinishSelectEvent);
            try
            {
                if (needClear)
                {
                    new ClearSelectMapTool().Execute(map);
                }
            }
            catch (COMException ex)
            {

            }
        }

        /// <summary>
        /// Names of the polygon layers offered as sheet sources; OpenTufuCommand also uses it to
        /// keep new layer names unique.
        /// </summary>
        public ObservableCollection<string> TufuItemsSource { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> TufuFields { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// File names, without extension, of the .db files found in the 9SampleDB subfolder of
        /// SelectedFolderPath.
        /// </summary>
        public ObservableCollection<string> ScanfDbFiles { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> SurveyMethods { get; } = new ObservableCollection<string>();

        public ObservableCollection<CheckModel> MainSamplingMedia { get; } = new ObservableCollection<CheckModel>();
        public ObservableCollection<CheckModel> AuxiliarySamplingMedium { get; } = new ObservableCollection<CheckModel>();

        /// <summary>
        /// Defaults to the root of the application's base directory, e.g. "C:\" when the program
        /// runs from "C:\App\".
        /// </summary>
        private string selectedFolderPath = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// Together with id, decides whether ConfirmCommand calls Add or Update.
        /// </summary>
        private bool isNewProject = true;
        private string id;
        private readonly ILocalization Localization;
        /// <summary>
        /// Reflesh runs here, so both services must already be able to return data while the view
        /// model is being constructed.
        /// </summary>
        public ProjectManagementViewModel(IProjectManagement projectService, IDataDictionarySurveyMethods dictionaryService, ILocalization localization)
        {
            this.projectService = projectService;
            this.dictionaryService = dictionaryService;
            this.Localization = localization;
            Reflesh();
        }
        /// <summary>
        /// Walks the map's layers with a null UID and recursive set to true, so layers nested in
        /// group layers are also searched; returns the first exact name match, or null.
        /// </summary>
        private ILayer GetLayerByName(AxMapControl control, string name)
        {
            var map = control.Map;
            var layers = map.Layers[null, true];
            var layer = layers.Next();
            while (layer != null)
            {
                if (layer.Name == name)
                {
                    return layer;
                }
                layer = layers.Next();
            }
            return null;
        }

        /// <summary>
        /// 重新具备默认值
        /// </summary>
        public void Reflesh(bool isDatabaseChanged = false)
        {
            // Resets the form to defaults, then overlays the last record returned by GetAll, which
            // is treated as the current project.
            ProjectName = Localization.GetString("ProjectNameValue");
            SurveyMethods.Clear();
            MainSamplingMedia.Clear();
            AuxiliarySamplingMedium.Clear();
            var items = dictionaryService.GetDataDictionarys();
            // One entry per distinct DDTableName, shown in Chinese or English depending on the
            // current culture.
            items.Distinct(c => c.DDTableName)
                .ForEach(p =>
            {
                SurveyMethods.Add(CultureInfo.CurrentCulture.Name.Contains("zh") ? p.DDTableName : p.DDTableName_EN);
            });

            SurveyMethod = SurveyMethods.FirstOrDefault();

            var projects = projectService.GetAll();
            var project = projects.LastOrDefault();
            if (project != null)
            {
                id = project.ItemId;
                isNewProject = false;
                if (!isDatabaseChanged)
                {
                    // The folder is set before Database because the Database setter builds its
                    // path from SelectedFolderPath. If that file exists, this assignment re-enters
                    // Reflesh with isDatabaseChanged true, and that nested call skips this block.
                    SelectedFolderPath = project.Folder;
                    Database = project.DbName;
                }
                ImplementationUnit = project.Company;
                Affiliation = project.Affiliation;
                Nameofworkarea = project.Workarea_name;
                Sheetnumber = project.Quadrangle_id;
                // Falls back to Workmeans when Method is null; this assignment may rebuild the
                // media lists that the loops below then re-check.
                SurveyMethod = project.Method ?? project.Workmeans;
                // Sheet mode is on exactly when a sheet list was saved; switching it on also
                // installs the map selection tool.
                IsSamplingbysheet = !string.IsNullOrEmpty(project.Quadrangle_id);
                // Saved media are ';'-joined labels; each one matching an item's Content gets
                // checked. Main items built by the SurveyMethod setter already start checked, so
                // this can add checks but never remove them.
                project.Mainsample_medium?.Split(';').ForEach(p =>
                {
                    var item = MainSamplingMedia.FirstOrDefault(s => s.Content == p);
                    if (item != null)
                    {
                        item.IsChecked = true;
                    }
                });
                project.Auxiliary_sampling_medium?.Split(';').ForEach(p =>
                {
                    var item = AuxiliarySamplingMedium.FirstOrDefault(s => s.Content == p);
                    if (item != null)
                    {
                        item.IsChecked = true;
                    }
                });
            }
            else
            {
                // With no saved record, a fresh GUID becomes the id and ConfirmCommand will call
                // Add.
                id = System.Guid.NewGuid().ToString();
                isNewProject = true;
            }
        }

        public string SelectedFolderPath
        {
            get => selectedFolderPath;
            set
            {
                SetProperty(ref selectedFolderPath, value, nameof(SelectedFolderPath), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedFolderPath));
                });
                // Rescans on every assignment, even an unchanged one. Only files whose extension
                // is exactly ".db" are listed, a case-sensitive match, so "a.DB" is skipped;
                // "D:\Proj\9SampleDB\a.db" appears as "a".
                ScanfDbFiles.Clear();
                if (!string.IsNullOrWhiteSpace(SelectedFolderPath))
                {
                    var dir = new DirectoryInfo(Path.Combine(SelectedFolderPath, "9SampleDB"));
                    if (dir.Exists)
                    {
                        dir.GetFiles()
                            .Where(p => p.Extension == ".db")
                            .Select(p => Path.GetFileNameWithoutExtension(p.FullName))
                            .ForEach(p => ScanfDbFiles.Add(p));
                    }
                }
            }
        }
        /// <summary>
        /// Opens a WinForms folder browser; cancelling leaves SelectedFolderPath untouched.
        /// </summary>
        public DelegateCommand SelectFolderCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    if(dialog.ShowDialog() == DialogResult.OK)
                    {
                        SelectedFolderPath = dialog.SelectedPath;
                    }
                });
            }
        }

        /// <summary>
        /// Lists the alias names of every field except the object id and geometry fields, clears
        /// the previous code and name choices, and preselects "Map_code" and "Geologic_M" when
        /// those aliases are present.
        /// </summary>
        private void GetFields()
        {
            var fields = tufuLayer.FeatureClass.Fields;
            TufuFields.Clear();
            TufuCodeField = null;
            TufuNameField = null;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var field = fields.Field[i];
                if (field.Type == esriFieldType.esriFieldTypeOID || field.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    continue;
                }
                TufuFields.Add(field.AliasName);
            }
            if (TufuFields.Contains("Map_code"))
            {
                TufuCodeField = "Map_code";
            }
            if (TufuFields.Contains("Geologic_M"))
            {
                TufuNameField = "Geologic_M";
            }
        }

        public DelegateCommand<Window> CloseCommand
        {
            get
            {
                return new DelegateCommand<Window>((p) =>
                {
                    p.Close();
                });
            }
        }
        /// <summary>
        /// Checks run in order and stop at the first failure: project name, implementation unit,
        /// folder, folder length, sheet list length in sheet mode, then database choice.
        /// </summary>
        public DelegateCommand<Window> ConfirmCommand
        {
            get
            {
                return new DelegateCommand<Window>((w) =>
               {
                   if (string.IsNullOrWhiteSpace(ProjectName))
                   {
                       MessageService.ShowMessage(Localization.GetString("PleaseEnterRequiredItemsString"));
                       return;
                   }
                   if (string.IsNullOrWhiteSpace(ImplementationUnit))
                   {
                       MessageService.ShowMessage(Localization.GetString("PleaseEnterRequiredItemsString"));
                       return;
                   }
                   if (string.IsNullOrWhiteSpace(SelectedFolderPath))
                   {
                       MessageService.ShowMessage(Localization.GetString("PleaseEnterRequiredItemsString"));
                       return;
                   }
                   // Characters above 127 count as 3 and ASCII characters as 1. For example,
                   // "D:\项目" costs 3 + 3 + 3 = 9 against the limit of 60.
                   int costedlength = 0;
                   for (int i = 0; i < selectedFolderPath.Length; i++)
                   {
                       if (selectedFolderPath[i] > 127) costedlength += 2;
                       costedlength++;
                   }
                   if (costedlength > 60)
                   {
                       MessageService.ShowMessage(Localization.GetString("FolderLengthErrorString"));
                       return;
                   }
                   if (IsSamplingbysheet)
                   {
                       // The 255-character limit on the joined sheet list applies only in sheet
                       // mode.
                       if (Sheetnumber?.Length > 255)
                       {
                           MessageService.ShowMessage(Localization.GetString("SheetNumberLengthErrorString"));
                           return;
                       }
                   }
                   // A database must be chosen only when the folder actually holds .db files; with
                   // none, DbName is saved as it is, possibly empty.
                   if (string.IsNullOrWhiteSpace(Database) && (ScanfDbFiles?.Count > 0))
                   {
                       MessageService.ShowMessage(Localization.GetString("PleaseSelectDataFirsttring"));
                       return;
                   }

                   var itemInfo = new ItemInfo
                   {
                       ItemId = id,
                       Itemname = ProjectName,
                       Company = ImplementationUnit,
                       Affiliation = Affiliation,
                       Folder = SelectedFolderPath,
                       Method = SurveyMethod,
                       Mainsample_medium = MainSamplingMedia.FirstOrDefault(p => p.IsChecked) == null ? "" : MainSamplingMedia.Where(p => p.IsChecked).Select(p => p.Content).Aggregate((x, y) =>
                       {
                           return x + ";" + y;
                       }),
                       Auxiliary_sampling_medium = AuxiliarySamplingMedium.FirstOrDefault(p => p.IsChecked) == null ? "" : AuxiliarySamplingMedium.Where(p => p.IsChecked).Select(p => p.Content).Aggregate((x, y) =>
                       {
                           return x + ";" + y;
                       }),
                       Quadrangle_id = Sheetnumber,
                       Workmeans = SurveyMethod,
                       Workarea_name = Nameofworkarea,
                       DbName = Database,
                   };
                   // The window closes only after BuildProjectFolder succeeds; an IOException is
                   // caught and leaves the window open, while Add or Update below still runs.
                   try
                   {
                       projectService.BuildProjectFolder(itemInfo);
                       w.Close();
                   }
                   catch (System.IO.IOException ex)
                   {

                   }
                   if (isNewProject)
                   {
                       // Add returning false is reported as the project already existing, and the
                       // record is not saved.
                       if(!projectService.Add(itemInfo))
                       {
                           MessageService.ShowError(Localization.GetString("ProjectAlreadyExistsString"));
                           return;
                       }
                   }
                   else
                   {
                       projectService.Update(itemInfo);
                   }
               });
            }
        }
        /// <summary>
        /// Loads a shapefile as a map layer named after the part of the file name before the first
        /// dot. If that name is already listed, it appends "_1", "_2" and so on, e.g. "map25.shp"
        /// becomes "map25_2" when "map25" and "map25_1" exist. The new layer is then selected,
        /// which reloads its fields; any error is shown as a message.
        /// </summary>
        public DelegateCommand OpenTufuCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Filter = "Shp|*.shp|Shp|*.Shp";
                        if (openFileDialog.ShowDialog().GetValueOrDefault())
                        {
                            var nameArr = openFileDialog.SafeFileName.Split('.');
                            var name = nameArr[0];
                            var newName = name;
                            var index = 1;
                            while (TufuItemsSource.Contains(newName))
                            {
                                newName = name + "_" + index.ToString();
                                index++;
                            }
                            var layer = MapDataServer.FromPath(openFileDialog.FileName).Layer;
                            layer.Name = newName;
                            GlobalUI.MapControlPage.MapControl.AddLayer(layer);
                            TufuItemsSource.Add(newName);
                            SelectedTufu = newName;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// Empties the sheet list and the tool's selection, then toggles sheet mode off and on.
        /// Turning it off runs Clear, and turning it on reinstalls the tool, relists the polygon
        /// layers and resubscribes. If sheet mode was already off, only the second assignment has
        /// an effect.
        /// </summary>
        public DelegateCommand ClearCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Sheetnumber = "";
                    SelectTufuTool.Clear();
                    IsSamplingbysheet = false;
                    IsSamplingbysheet = true;
                });
            }
        }
        /// <summary>
        /// Clears the selection tool's state while keeping the current Sheetnumber.
        /// </summary>
        public DelegateCommand SureCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    SelectTufuTool.Clear();
                });
            }
        }

    }
}
