/*
 * Runs geometry checks on shapefiles, file geodatabases and personal geodatabases (.mdb), then
 * shows and exports the problems found. The user fills Files through the pickers, and
 * FinishCommand passes each path in turn to Pretreatment on a background task. Pretreatment runs
 * the Check Geometry tool into a scratch geodatabase under Temp, uses NeedRepair to count the
 * result rows and CheckTable to write any rows into a UTF-8 CSV under Temp\CheckLog. FinishCommand
 * then reads those CSVs back into Errors, which DownloadResultCommand can save to a chosen folder.
 * The IsActive flag is shared with CancelCommand, and clearing it stops the loop before the next
 * file.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessor;
using Microsoft.Win32;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
using Environment = System.Environment;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Window = System.Windows.Window;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    class GeometricCheckViewModel : ViewModelBase
    {
        public readonly CancellationTokenSource TaskCancelToken = new CancellationTokenSource();

        /// <summary>
        /// Paths of the CSV logs written by CheckTable during the current run. FinishCommand
        /// replaces the list at the start of each run, and Pretreatment appends to it from
        /// background tasks.
        /// </summary>
        public List<string> topoErrorFile = new List<string>();
        public GeometricCheckViewModel()
        {
            Errors = new ObservableCollection<GeometricCheckInfoModel>();
            Files = new ObservableCollection<GeometricCheckModel>();
            // The selection is copied with ToList before removing, because removing from Files can
            // change a selection list bound to the same items while it is being enumerated. An
            // item that isn't a GeometricCheckModel becomes null in the cast, and removing null
            // finds nothing.
            RemoveFileCommand = new DelegateCommand<IList>((IList list) =>
            {
                foreach (object item in list.Cast<object>().ToList())
                {
                    Files.Remove(item as GeometricCheckModel);
                }
            });
            RemoveFilesCommand = new DelegateCommand(() =>
            {
                Files.Clear();
            });
            AddFileCommand = new DelegateCommand(() =>
            {
                System.Collections.Generic.IReadOnlyList<string> fileNames = ShowFilePickDialog();
                // Paths already in Files are skipped by exact, case-sensitive comparison with
                // File. A cancelled dialog yields no names, so nothing is added.
                fileNames.Where(p => !Files.Any(f => f.File == p)).ForEach(p =>
                {
                    Files.Add(p);
                });
            });
            AddGDBCommand = new DelegateCommand(() =>
            {
                System.Collections.Generic.IReadOnlyList<string> fileNames = ShowGDBPickDialog();
                fileNames.Where(p => !Files.Any(f => f.File == p)).ForEach(p =>
                {
                    Files.Add(p);
                });
            });
            // Clearing IsActive stops FinishCommand before it starts the next file, but the file
            // already running on its background task still finishes. Unlike FinishCommand, this
            // handler doesn't raise a change notification for IsActive.
            CancelCommand = new DelegateCommand<GeometricCheckPage>((GeometricCheckPage p) =>
            {
                this.IsActive = false;
                WaitHelper.CloseWaiting();
                p?.Close();
            });

            FinishCommand = new DelegateCommand<GeometricCheckPage>(async (GeometricCheckPage window) =>
            {
                // An empty list ends the command before the waiting screen is shown or any state
                // is reset.
                if (Files.Count == 0)
                {
                    MessageService.ShowMessage("未选择文件，无法检查");
                    return;
                }
                try
                {
                    WaitHelper.StartWaiting();
                    // This is the same folder that CheckTable writes to, because Temp\ plus
                    // CheckLog gives Temp\CheckLog. It is deleted first so that only logs from
                    // this run are parsed below.
                    string temppath = PathHelper.GetCurrentRootPath() + "Temp\\CheckLog";
                    if (Directory.Exists(temppath)) Directory.Delete(temppath, true);
                    topoErrorFile = new List<string>();
                    IsActive = true;
                    RaisePropertyChanged("IsActive");
                    // Clears each file's result flag before the run. NoError is not set again
                    // anywhere in this code.
                    Files.ForEach(p =>
                    {
                        p.NoError = null;
                    });
                    // Files are checked one at a time. Awaiting Task.Run keeps the UI responsive
                    // while the ArcGIS tool runs. The bool that Pretreatment returns is not used.
                    // An exception from it, such as the one the shapefile branch rethrows, ends
                    // the whole run in the catch below.
                    foreach (var item in Files)
                    {
                        if (!IsActive)
                        {
                            break;
                        }
                        await Task.Run(() =>
                        {
                            return Pretreatment(item.File);
                        });
                    }
                    // Errors is cleared even after a cancel. In that case nothing more happens
                    // here, because CancelCommand has already closed the waiting screen.
                    Errors.Clear();
                    if (IsActive)
                    {
                        if (Directory.Exists(temppath))
                        {
                            // Only files with the log suffix are read, and each is deleted right
                            // after reading so a later run can't pick it up again. CheckTable
                            // names a log <input>_<table>_拓扑检查日志.csv, so Split('_')[0] gives the
                            // part of the input name before its first underscore. For example,
                            // roads_T_roads_… gives roads, and my_data_… gives my.
                            Directory.GetFiles(temppath).Where(p => p.EndsWith("_拓扑检查日志.csv", StringComparison.OrdinalIgnoreCase)).Select(p =>
                            {
                                var csv = new { FileName = Path.GetFileName(p).Split('_')[0], Data = File.ReadAllLines(p, Encoding.UTF8) };
                                File.Delete(p);
                                return csv;
                            }).Where(p => p.Data.Length > 1).Select(p => new { p.FileName, Data = p.Data.Skip(1).ToArray() }).ForEach(p =>
                            {
                                p.Data.ForEach(l =>
                                {
                                    // Values are split on every comma, so a row whose values
                                    // themselves contain a comma has more than four parts and is
                                    // ignored.
                                    var items = l.Split(',');
                                    if (items.Length == 4)
                                    {
                                        // The feature class path is split at its last backslash.
                                        // For example, D:\x.gdb\DS\Roads gives the root
                                        // D:\x.gdb\DS and the layer Roads. A path with no
                                        // backslash makes LastIndexOf return -1, Substring throws,
                                        // and the run ends in the catch below.
                                        var fileroot = items[1].Substring(0, items[1].LastIndexOf("\\"));
                                        var layername = items[1].Substring(items[1].LastIndexOf("\\") + 1);
                                        Errors.Add(new GeometricCheckInfoModel(items[0], fileroot)
                                        {
                                            LayerName = layername,
                                            ErrorInfo = items[3],
                                            ErrorObjectId = items[2]
                                        });
                                    }
                                });
                            });
                        }

                        WaitHelper.CloseWaiting();
                        // Counts distinct File values and distinct layer names across all errors.
                        // Two problem layers in one geodatabase read as 1个文件共2个图层, and a layer
                        // name that appears in two files is counted once.
                        MessageService.ShowMessage($"{Errors.Select(p => p.File).Distinct(p => p).Count()}个文件共{Errors.Select(p => p.LayerName).Distinct(p => p).Count()}个图层存在拓扑错误");

                        IsActive = false;
                        RaisePropertyChanged("IsActive");
                    }
                }
                catch (Exception ex)
                {
                    // Handles failures from Pretreatment as well as from reading and parsing the
                    // logs. It resets IsActive so the page leaves its running state.
                    LogHelper.Error(ex.Message, ex);
                    WaitHelper.CloseWaiting();
                    MessageService.ShowMessage($"几何检查失败：{ex.Message}");
                    IsActive = false;
                    RaisePropertyChanged("IsActive");
                }
            });

            DownloadResultCommand = new DelegateCommand(async () =>
            {
                string filePath;
                if (Errors.Count > 0)
                {
                    // ShowFolderPickDialog returns an empty string on cancel, so nothing is
                    // written in that case.
                    string dir = ShowFolderPickDialog();
                    if (!string.IsNullOrEmpty(dir))
                    {
                        FileStream fileStream;
                        // The name carries a timestamp to the second, and FileMode.Create
                        // overwrites a file of the same name. The export uses Encoding.Default,
                        // the system ANSI code page, whereas the temporary logs are UTF-8.
                        filePath = Path.Combine(dir, "几何检查结果" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv");
                        using (fileStream = new FileStream(filePath, FileMode.Create))
                        {
                            var text = "序号,文件路径,图层名,几何问题,要素id" + Environment.NewLine;
                            byte[] buffer = Encoding.Default.GetBytes(text);
                            await fileStream.WriteAsync(buffer, 0, buffer.Length);
                            foreach (var item in Errors)
                            {
                                // Values are joined with commas and are not quoted.
                                text = item.Id + "," + item.File + "," + item.LayerName + "," + item.ErrorInfo + "," + item.ErrorObjectId + Environment.NewLine;
                                buffer = Encoding.Default.GetBytes(text);
                                await fileStream.WriteAsync(buffer, 0, buffer.Length);
                            }
                            await fileStream.FlushAsync();
                        }
                        MessageService.ShowMessage("导出完成!\n结果保存在" + filePath);
                    }
                }
                else
                {
                    MessageService.ShowMessage("没有需要导出的数据");
                }
            });
        }

        public ObservableCollection<GeometricCheckModel> Files { get; }
        public ObservableCollection<GeometricCheckInfoModel> Errors { get; }

        public DelegateCommand AddFileCommand { get; }

        public DelegateCommand AddGDBCommand { get; }

        public DelegateCommand<IList> RemoveFileCommand { get; }
        public DelegateCommand<GeometricCheckPage> FinishCommand { get; }

        public DelegateCommand<GeometricCheckPage> CancelCommand { get; }

        public DelegateCommand DownloadResultCommand { get; }
        public DelegateCommand RemoveFilesCommand { get; }

        /// <summary>
        /// Set from several handlers. FinishCommand raises the change notification by hand after
        /// each change.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsGeometryValid { get; set; } = true;
        public bool IsMultiPartGeometry { get; set; } = true;
        public bool IsGeometryIntersectsItself { get; set; } = true;
        public bool IsSurfaceElementCheck { get; set; } = true;


        private string ShowFolderPickDialog()
        {
            FolderBrowserDialog od = new FolderBrowserDialog();
            if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return od.SelectedPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// FileNames is returned whatever the dialog result is, so a cancel gives an empty array.
        /// The filter offers only .shp and .mdb. File geodatabases are folders and come from
        /// ShowGDBPickDialog instead.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<string> ShowFilePickDialog()
        {
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = "选择文件",
                Filter = "文件| *.shp;*.mdb",
                Multiselect = true
            };
            dialog.ShowDialog();
            return dialog.FileNames;
        }

        private System.Collections.Generic.IReadOnlyList<string> ShowGDBPickDialog()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // Description is only the prompt text shown in the dialog, not a filter. Any folder
            // can be chosen, and Pretreatment does nothing with a path that doesn't end in .shp,
            // .gdb or .mdb.
            dialog.Description = "(*.gdb)|*.gdb";
            dialog.ShowDialog();
            List<string> files = new List<string>();
            if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                try
                {
                    // A folder with no files and no subfolders is refused with a message. A folder
                    // that can't be read returns the empty list without a message. In every case
                    // at most one path is returned.
                    if (Directory.GetFiles(dialog.SelectedPath).Length == 0 && Directory.GetDirectories(dialog.SelectedPath).Length == 0)
                    {
                        MessageService.ShowMessage("所选择的GDB数据为空，故不作检查");
                        return files;
                    }
                    files.Add(dialog.SelectedPath);
                }
                catch (UnauthorizedAccessException)
                {
                    return files;
                }
            }
            return files;
        }






        /// <summary>
        /// 执行数据自动预处理函数，分图层（数据要素集内要素类）进行检查，分别产生报错数据
        /// </summary>
        /// <param name="backupFile">需进行数据检查的文件路径，可以是Shp文件、GDB路径或MDB文件</param>
        public bool Pretreatment(string backupFile)
        {
            // temppath ends with a backslash, so the result paths built below contain a doubled
            // separator, which Windows path handling accepts.
            string temppath = PathHelper.GetCurrentRootPath()+"Temp\\";
            if (!Directory.Exists(temppath))
            {
                Directory.CreateDirectory(temppath);
            }
            string fileName = Path.GetFileNameWithoutExtension(backupFile);
            // The extension check is case-insensitive because of ToLower, so .SHP is handled the
            // same as .shp.
            if (backupFile.ToLower().EndsWith(".shp"))
            {
                CheckGeometry gp_checkGeometry = new CheckGeometry();
                Geoprocessor gp = new Geoprocessor();
                try
                {
                    String resPath = temppath + "\\" + fileName + "_几何检查结果.gdb";
                    // Any earlier result geodatabase of the same name is deleted so that Create
                    // starts from an empty one each run.
                    if (Directory.Exists(resPath))
                    {
                        Directory.Delete(resPath, true);
                    }
                    IWorkspaceFactory resWsF = new FileGDBWorkspaceFactoryClass();
                    resWsF.Create(temppath, fileName + "_几何检查结果.gdb", null, 0);
                    gp_checkGeometry.in_features = backupFile;
                    gp_checkGeometry.out_table = resPath + "\\T_" + fileName;
                    // Check Geometry writes its findings into the table T_<name> in the result
                    // geodatabase. NeedRepair counts those rows, and only a non-zero count leads
                    // to a CSV log. This branch is the only one that returns true, and it does so
                    // only when problems were found.
                    gp.Execute(gp_checkGeometry, null);
                    int rowCount = NeedRepair(resWsF.OpenFromFile(resPath, 0), "T_" + fileName);
                    if (rowCount > 0)
                    {
                        String errorFileName = CheckTable(resWsF.OpenFromFile(resPath, 0), "T_" + fileName, temppath, fileName);
                        topoErrorFile.Add(errorFileName);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one input is logged and passed on to the caller, which reports
                    // it and ends the run.
                    LogHelper.Error("几何检查", ex);
                    throw;
                }
                // Reached only when the shapefile has no problems, and the method then returns
                // false at the end.
                gp = null;
                gp_checkGeometry = null;
            }
            else if (backupFile.ToLower().EndsWith(".gdb"))
            {
                // Feature classes are checked in two passes. The first covers classes inside
                // feature datasets, whose tables are named T_<dataset>_<class>. The second covers
                // classes at the workspace root, named T_<class>. A failure on one class is logged
                // at Debug level and skipped, so the remaining classes are still checked.
                IWorkspaceFactory inWsF = new FileGDBWorkspaceFactoryClass();

                string resPath = temppath + "\\" + fileName + "_几何检查结果.gdb";

                try
                {
                    // A failure to delete the old result is ignored here. If the old geodatabase
                    // is still there, the Create call below fails and the exception goes to
                    // FinishCommand.
                    if (Directory.Exists(resPath))
                    {
                        Directory.Delete(resPath, true);
                    }
                }
                catch
                {

                }
                IWorkspaceFactory resWsF = new FileGDBWorkspaceFactoryClass();
                resWsF.Create(temppath, fileName + "_几何检查结果.gdb", null, 0);

                IWorkspace inWs = inWsF.OpenFromFile(backupFile, 0);

                Geoprocessor gp = new Geoprocessor();
                CheckGeometry checkGeometry = new CheckGeometry();
                // 正向检索GDB的要素集和要素类图层数量
                IEnumDataset sde_dts = inWs.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                sde_dts.Reset();
                IDataset dataset = sde_dts.Next();
                // Next returns null once every feature dataset has been visited, which ends the
                // loop.
                while (dataset != null)
                {

                    if (dataset.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IEnumDataset featureclasses = dataset.Subsets;
                        featureclasses.Reset();
                        IDataset featureclass = featureclasses.Next();
                        while (featureclass != null)
                        {
                            try
                            {
                                string path = backupFile + @"\" + dataset.Name + @"\" + featureclass.Name;
                                string resouttablename = resPath + "\\" + "T_" + dataset.Name + "_" + featureclass.Name;
                                checkGeometry.in_features = path;
                                checkGeometry.out_table = resouttablename;

                                gp.Execute(checkGeometry, null);
                                int rowCount = NeedRepair(resWsF.OpenFromFile(resPath, 0), "T_" + dataset.Name + "_" + featureclass.Name);
                                if (rowCount > 0)
                                {
                                    String errorFileName = CheckTable(resWsF.OpenFromFile(resPath, 0), "T_" + dataset.Name + "_" + featureclass.Name, temppath, fileName);
                                    topoErrorFile.Add(errorFileName);
                                }

                            }
                            catch (Exception ex)
                            {
                                LogHelper.Debug("几何检查", ex);
                            }

                            featureclass = featureclasses.Next();
                        }
                    }
                    dataset = sde_dts.Next();
                }

                Marshal.ReleaseComObject(sde_dts);

                // 反向检索GDB的要素类数量
                IEnumDataset sdePath_dts = inWs.get_Datasets(esriDatasetType.esriDTFeatureClass);
                sdePath_dts.Reset();
                IDataset sdePath_dt = sdePath_dts.Next();
                // This pass stops at the first item that isn't a feature class, including the null
                // returned after the last one.
                while (sdePath_dt is IFeatureClass)
                {
                    try
                    {
                        // A fresh tool object is created for each class in this pass, whereas the
                        // first pass reuses one. Both set in_features and out_table before each
                        // run.
                        checkGeometry = new CheckGeometry();

                        string path = backupFile + @"\" + sdePath_dt.Name;
                        string resouttablename = resPath + "\\" + "T_" + sdePath_dt.Name;
                        checkGeometry.in_features = path;
                        checkGeometry.out_table = resouttablename;

                        gp.Execute(checkGeometry, null);

                        int rowCount = NeedRepair(resWsF.OpenFromFile(resPath, 0), "T_" + sdePath_dt.Name);
                        if (rowCount > 0)
                        {
                            String errorFileName = CheckTable(resWsF.OpenFromFile(resPath, 0), "T_" + sdePath_dt.Name, temppath, fileName);
                            topoErrorFile.Add(errorFileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Debug("几何检查", ex);
                    }

                    sdePath_dt = sdePath_dts.Next();
                }
                Marshal.ReleaseComObject(sdePath_dts);
                inWsF = null;
                inWs = null;
                gp = null;
                checkGeometry = null;
                resWsF = null;
                // Returns false even when logs were written. The caller only relies on
                // topoErrorFile and the CSV files.
                return false;
            }
            else if (backupFile.ToLower().EndsWith(".mdb"))
            {
                // Follows the same two-pass walk as the .gdb branch, but opens the input through
                // the Access workspace factory. The results still go into a file geodatabase.
                AccessWorkspaceFactoryClass Access = new AccessWorkspaceFactoryClass();
                String resPath = temppath + "\\" + fileName + "_几何检查结果.gdb";
                // Here the old result is deleted without a try, so a failure to delete it goes to
                // FinishCommand.
                if (Directory.Exists(resPath))
                {
                    Directory.Delete(resPath, true);
                }

                FileGDBWorkspaceFactory resWsF = new FileGDBWorkspaceFactory();
                resWsF.Create(temppath, fileName + "_几何检查结果.gdb", null, 0);

                IWorkspace inWs = Access.OpenFromFile(backupFile, 0);
                Geoprocessor gp = new Geoprocessor();
                CheckGeometry checkGeometry = new CheckGeometry();
                // 正向检索GDB的要素集和要素类图层数量
                IEnumDataset sde_dts = inWs.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                sde_dts.Reset();
                IDataset dataset = sde_dts.Next();
                while (dataset != null)
                {

                    if (dataset.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IEnumDataset featureclasses = dataset.Subsets;
                        featureclasses.Reset();
                        IDataset featureclass = featureclasses.Next();
                        while (featureclass != null)
                        {
                            try
                            {
                                string mdbpath = backupFile + @"\" + dataset.Name + @"\" + featureclass.Name;
                                string resouttablename = resPath + "\\" + "T_" + dataset.Name + "_" + featureclass.Name;
                                checkGeometry.in_features = mdbpath;
                                checkGeometry.out_table = resouttablename;

                                gp.Execute(checkGeometry, null);

                                int rowCount = NeedRepair(resWsF.OpenFromFile(resPath, 0), "T_" + dataset.Name + "_" + featureclass.Name);
                                if (rowCount > 0)
                                {
                                    String errorFileName = CheckTable(resWsF.OpenFromFile(resPath, 0), "T_" + dataset.Name + "_" + featureclass.Name, temppath, fileName);
                                    topoErrorFile.Add(errorFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Debug("几何检查", ex);
                            }
                            featureclass = featureclasses.Next();
                        }
                    }
                    dataset = sde_dts.Next();
                }

                Marshal.ReleaseComObject(sde_dts);
                IEnumDataset sdePath_dts = inWs.get_Datasets(esriDatasetType.esriDTFeatureClass);
                sdePath_dts.Reset();
                IDataset sdePath_dt = sdePath_dts.Next();
                while (sdePath_dt is IFeatureClass)
                {
                    try
                    {
                        checkGeometry = new CheckGeometry();

                        string path = backupFile + @"\" + sdePath_dt.Name;
                        string resouttablename = resPath + "\\" + "T_" + sdePath_dt.Name;

                        checkGeometry.in_features = path;
                        checkGeometry.out_table = resouttablename;

                        gp.Execute(checkGeometry, null);

                        int rowCount = NeedRepair(resWsF.OpenFromFile(resPath, 0), "T_" + sdePath_dt.Name);
                        if (rowCount > 0)
                        {
                            String errorFileName = CheckTable(resWsF.OpenFromFile(resPath, 0), "T_" + sdePath_dt.Name, temppath, fileName);
                            topoErrorFile.Add(errorFileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Debug("几何检查", ex);
                    }
                    sdePath_dt = sdePath_dts.Next();
                }
                Marshal.ReleaseComObject(sdePath_dts);
                Access = null;
                inWs = null;
                gp = null;
                checkGeometry = null;
                resWsF = null;
            }
            return false;
        }

        /// <summary>
        /// 获取GDB中某个表的数量，可用于检查是否为空
        /// </summary>
        /// <param name="resWs">GDB 工作空间</param>
        /// <param name="tableName">表名称</param>
        /// <returns>表的数量</returns>
        int NeedRepair(IWorkspace resWs, string tableName)
        {
            // The workspace must implement IFeatureWorkspace, otherwise resFeatWork is null and
            // OpenTable throws. OpenTable also throws when the tool produced no table, and the
            // geodatabase branches catch that for each class. RowCount with a null filter counts
            // every row.
            IFeatureWorkspace resFeatWork = resWs as IFeatureWorkspace;
            ITable resTable = resFeatWork.OpenTable(tableName);
            int nRes = resTable.RowCount(null);
            return nRes;
        }

        /// <summary>
        /// 将GDB中表的数据读入到Csv文件中，以检查问题所在的要素
        /// </summary>
        /// <param name="resWs">GDB</param>
        /// <param name="tableName">表名</param>
        /// <param name="temppath">Csv输出路径</param>
        /// <param name="filename">Csv文件名</param>
        String CheckTable(IWorkspace resWs, string tableName, String temppath, String filename = "")
        {
            // temppath arrives with a trailing backslash, so this resolves to Temp\CheckLog, the
            // folder FinishCommand scans and deletes.
            string path = temppath + "CheckLog";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Combines the input name and the result table name, for example
            // roads_T_roads_拓扑检查日志.csv. FinishCommand relies on this pattern and on the suffix.
            string errorFileName = path + "\\" + filename + "_" + tableName + "_拓扑检查日志.csv";
            if (File.Exists(errorFileName))
            {
                File.Delete(errorFileName);
            }
            FileStream fileStream = new FileStream(errorFileName, FileMode.Create);

            IFeatureWorkspace resFeatWork = resWs as IFeatureWorkspace;
            ITable resTable = resFeatWork.OpenTable(tableName);
            string errString = null;
            errString = "序号,有问题的要素类,要素id,问题描述";
            Console.WriteLine(errString);
            // UTF-8 matches the encoding FinishCommand uses when it reads the log back.
            var encoding = Encoding.UTF8;
            var byteErrString = encoding.GetBytes(errString + Environment.NewLine);
            fileStream.Write(byteErrString, 0, byteErrString.Length);
            ICursor cursor = resTable.Search(null, false);
            IRow row = cursor.NextRow();
            string line = null;
            while (row != null)
            {
                var strs = new string[row.Fields.FieldCount];
                for (var af = 0; af < row.Fields.FieldCount; af++)
                {
                    if (af == 3)
                    {
                        strs[af] = TranslateProblem(row.get_Value(af).ToString());
                    }
                    else
                    {
                        strs[af] = row.get_Value(af).ToString();
                    }

                    line = line + strs[af] + ",";
                }
                line = line.TrimEnd(',');
                Console.WriteLine(line);
                byteErrString = encoding.GetBytes(line + Environment.NewLine);
                fileStream.Write(byteErrString, 0, byteErrString.Length);
                row = cursor.NextRow();
                line = null;
            }
            // Disposing closes the file so FinishCommand can later read and delete it.
            fileStream.Flush();
            fileStream.Dispose();
            return errorFileName;
        }

        string TranslateProblem(string problem)
        {
            string problemCHN = null;
            // Text that contains any CJK character in the range U+4E00 to U+9FBB is taken as
            // already Chinese and returned unchanged.
            if (Regex.IsMatch(problem, "[\u4e00-\u9fbb]"))
            {
                return problem;
            }
            // The match ignores case, so Self Intersections also becomes 自相交. Any problem text not
            // listed is returned as it came in.
            switch (problem.ToLower())
            {

                case "short segment":
                    problemCHN = "短线段";
                    break;
                case "null geometry":
                    problemCHN = "空几何";
                    break;
                case "incorrect ring ordering":
                    problemCHN = "不正确的环走向";
                    break;
                case "incorrect segment orientation":
                    problemCHN = "不正确的线段走向";
                    break;
                case "self intersections":
                    problemCHN = "自相交";
                    break;
                case "unclosed rings":
                    problemCHN = "非闭合环";
                    break;
                case "empty parts":
                    problemCHN = "空的部分";
                    break;
                case "duplicate vertex":
                    problemCHN = "重复折点";
                    break;
                case "mismatched attributes":
                    problemCHN = "不匹配的属性";
                    break;
                case "discontinuous parts":
                    problemCHN = "不连续的部分";
                    break;
                case "empty":
                    problemCHN = "空";
                    break;
                default:
                    problemCHN = problem;
                    break;
            }
            return problemCHN;
        }
    }
}
