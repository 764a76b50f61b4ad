/*
 * Builds and runs a file copy between the newest project's workspace folder on the desktop and a
 * phone reached through AdbService. DataTransmissionMode picks the direction: 0 means desktop to
 * phone, and any other value means phone to desktop. ShowDataTransmissionCommand connects first
 * and remembers the IP in a short most-recent list. It then fills DataTransmissionList by walking
 * fixed source folders and mapping each file to a target path, drops rows whose path holds a date
 * outside StartTime–EndTime, and checks every row. DataTransmissionCommand then copies the checked
 * rows on a background task and removes each row as it is handled. MediaDevice, MobileBaseFolder
 * and WorkspaceFolder are set during setup and read by every later step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using MediaDevices;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Services;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class DataTransmissionViewModel : ViewModelBase
    {
        #region Service

        /// <summary>
        /// Set only after a USB device is found and Connect is called. As a field it keeps its
        /// value between runs of the show command, so a later run by IP alone can still pass the
        /// connection check.
        /// </summary>
        private bool isAdbDeviceConnected;
        /// <summary>
        /// Replaced with a new instance on every run of ShowDataTransmissionCommand and used by
        /// both listing and copying.
        /// </summary>
        private AdbService MediaDevice { get; set; }

        #endregion

        #region Property

        /// <summary>
        /// 0 lists and copies desktop to phone; any other value lists and copies phone to desktop.
        /// </summary>
        public int DataTransmissionMode { get; set; }

        public ObservableCollection<DataTransmissionModel> DataTransmissionList { get; }

        private bool isCheckAll;

        public bool IsCheckAll
        {
            get => isCheckAll;
            set
            {
                // SetProperty runs the callback only when the value really changes. That is why
                // the show command sets false before true, so the new rows always get checked.
                SetProperty(ref isCheckAll, value, nameof(IsCheckAll), () =>
                {
                    DataTransmissionList.ForEach(p => { p.IsChecked = isCheckAll; });

                    RaisePropertiesChanged(nameof(IsCheckAll));
                });
            }
        }

        private DateTime startTime;

        public DateTime StartTime
        {
            get => startTime;
            set
            {
                // EndTime starts at DateTime.MinValue, so a StartTime set before any EndTime is
                // clamped to that value. The order of the first two assignments therefore matters.
                if (value > EndTime)
                {
                    value = EndTime;
                }
                else
                {
                    // Formatting and parsing with the invariant culture cuts off the time of day.
                    // For example, a value at 15:30 becomes 00:00:00.000 of the same day, so the
                    // whole first day falls inside the range.
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                SetProperty(ref startTime, value, nameof(StartTime), () =>
                {
                    RaisePropertiesChanged(nameof(StartTime));
                });
            }
        }

        private DateTime endTime;

        public DateTime EndTime
        {
            get => endTime;
            set
            {
                if (value < StartTime)
                {
                    value = StartTime;
                }
                else
                {
                    // Moves the end to the last millisecond of its day. A clamped value copied
                    // from StartTime keeps StartTime's midnight time.
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                SetProperty(ref endTime, value, nameof(EndTime), () =>
                {
                    RaisePropertiesChanged(nameof(EndTime));
                });
            }
        }

        public string MobileIp { get; set; }

        private ObservableCollection<string> ips;

        /// <summary>
        /// A list of recently used phone IPs, newest first, kept in Configs\Ips.txt as one
        /// comma-separated line.
        /// </summary>
        public ObservableCollection<string> Ips
        {
            get => ips;
            set
            {
                ips = value;
                this.RaisePropertyChanged(() => Ips);
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// The folder of the last project returned by IProjectManagement. It is the root for every
        /// desktop source and target path.
        /// </summary>
        private string WorkspaceFolder { get; }

        /// <summary>
        /// The first root entry the phone reports. Every phone path is built under it, and an empty
        /// value stops both listing and copying.
        /// </summary>
        private string MobileBaseFolder { get; set; }
        private readonly ILocalization localization;
        /// <summary>
        /// Matches digits followed by the character 组. GroupFormat turns such a match into an
        /// "{n}group" folder name.
        /// </summary>
        private Regex groupRegex;
        /// <summary>
        /// Matches digits followed by "group". It is used by GroupFormat and to pick and cut image
        /// folders.
        /// </summary>
        private Regex groupRegex1;

        public DataTransmissionViewModel(ILocalization localization, IProjectManagement projectManagement)
        {
            this.localization = localization;
            WorkspaceFolder = projectManagement.GetAll().LastOrDefault()?.Folder;
            groupRegex = new Regex("[0-9]{1,}组");
            groupRegex1 = new Regex("[0-9]{1,}group");
            DataTransmissionList = new ObservableCollection<DataTransmissionModel>();
            string ipsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "Ips.txt");
            // A missing file gives an empty list. Empty pieces between commas are dropped.
            Ips = File.Exists(ipsFile) ? File.ReadAllText(ipsFile).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToObservableCollection() : new ObservableCollection<string>();
        }

        /// <summary>
        /// A new command object is built each time the property is read. Each run repeats the whole
        /// connect-and-list sequence.
        /// </summary>
        public DelegateCommand ShowDataTransmissionCommand => new DelegateCommand(() =>
        {
            MediaDevice = new AdbService();
            if (string.IsNullOrWhiteSpace(MobileIp))
            {
                // With no IP typed, the first MTP device found by the MediaDevices library decides
                // whether a USB connection is attempted.
                MediaDevices.MediaDevice mobileDevice = MediaDevices.MediaDevice.GetDevices().FirstOrDefault();
                if (mobileDevice == null)
                {
                    // With no USB device, an earlier run's MobileBaseFolder lets the command go
                    // on; without one it stops.
                    if (string.IsNullOrEmpty(MobileBaseFolder))
                    {
                        MessageService.ShowError(localization.GetString("NoMTPdeviceconnectiondetectedString"));
                        return;
                    }
                }
                else
                {
                    try
                    {
                        isAdbDeviceConnected = MediaDevice.Connect();
                        if (!isAdbDeviceConnected)
                        {
                            MessageService.ShowError($"{mobileDevice.FriendlyName} {localization.GetString("NoMTPdeviceconnectiondetected1String")}");
                            return;
                        }

                        // Saves the phone root for the USB case. The try block below reads it
                        // again after setting RemoteIp.
                        MobileBaseFolder = MediaDevice.GetDirectories(@"\").FirstOrDefault();
                    }
                    catch (InvalidOperationException ex)
                    {
                        MessageService.ShowError(ex.Message);
                        return;
                    }
                }
            }

            // Continues only if a USB connection was made now or on an earlier run, or an IP was
            // typed.
            if (!isAdbDeviceConnected && string.IsNullOrWhiteSpace(MobileIp))
            {
                MessageService.ShowError(localization.GetString("NoMTPdeviceconnectiondetected1String"));
                return;
            }

            try
            {
                // Moves the used IP to the front without making a duplicate.
                if (Ips.Contains(MobileIp))
                {
                    Ips.Remove(MobileIp);
                }
                Ips.Insert(0, MobileIp);
                // Keeps at most 10 IPs. For example, with 12 entries, items 10 and 11 are dropped
                // and the shorter list replaces Ips so the binding refreshes.
                if (Ips.Count > 10)
                {
                    var list = Ips.ToList();
                    list.RemoveRange(10, Ips.Count - 10);
                    Ips = list.ToObservableCollection();
                }
                // Saves the trimmed list back to the file the constructor reads.
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "Ips.txt"), string.Join(",", Ips.ToArray()));

                MediaDevice.RemoteIp = MobileIp;
                // Reads the phone root again through the remote IP. An InvalidOperationException
                // from either call ends the command with its message.
                MobileBaseFolder = MediaDevice.GetDirectories(@"\").FirstOrDefault();
            }
            catch (InvalidOperationException ex)
            {
                MessageService.ShowError(ex.Message);
                return;
            }

            MessageService.ShowMessage(localization.GetString("ConnectSuccessString"));
            IsCheckAll = false;
            if (DataTransmissionMode == 0)
            {
                ShowDesktopToMobileDataTransmission();
            }
            else
            {
                ShowMobileToDesktopDataTransmission();
            }

            string start = StartTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string end = EndTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            if (DataTransmissionList.Count > 0)
            {
                // Matches an eight-digit date shaped like yyyyMMdd in the path. Paths with no such
                // date are never removed.
                var timeRegex = new Regex("[12][0-9]{3}[01][0-9]{1}[0-3]{1}[0-9]{1}");
                // Ordinal comparison works because both sides are fixed-width digit strings. For
                // example, with a range of 20200101–20200131, "20200215" compares greater than the
                // end, so that row is removed.
                DataTransmissionList.Where(p => timeRegex.IsMatch(p.SourcePath)).Where(p =>
                {
                    var currentDate = timeRegex.Match(p.SourcePath).Value;
                    return String.CompareOrdinal(currentDate, start) < 0 || String.CompareOrdinal(currentDate, end) > 0;
                }).ToList().ForEach(p => DataTransmissionList.Remove(p));
                // Numbers the remaining rows 1..n again, closing the gaps left by removed rows.
                DataTransmissionList.ForEach((p, i) => { p.Id = (i + 1).ToString(); });
            }

            // Checks every row, because the earlier false makes this a real change.
            IsCheckAll = true;
        });


        /// <summary>
        /// Rebuilds the list from five fixed workspace subfolders, each mapped to its folder under
        /// GeochemMaster on the phone.
        /// </summary>
        private void ShowDesktopToMobileDataTransmission()
        {
            DataTransmissionList.Clear();
            DesktopAppendFiles("1Basicmap", @"GeochemMaster\BasicMap");
            DesktopAppendFiles("4Tasks", @"GeochemMaster\Tasks");
            DesktopAppendFiles("10SampleManage", @"GeochemMaster\SampleProcess");
            DesktopAppendFiles(@"8QualityCheck\Inspection_L2\Fd_Insp\Tasks", @"GeochemMaster\QualityCheck\二级质量检查\野外质量检查");
            DesktopAppendFiles(@"8QualityCheck\Inspection_L3\Fd_Insp\Tasks", @"GeochemMaster\QualityCheck\三级质量检查\野外质量检查");
        }

        /// <summary>
        /// Walks folderName under WorkspaceFolder and adds one row per file. The file's path
        /// relative to folderName is appended to mobileBaseFolder under MobileBaseFolder.
        /// </summary>
        private void DesktopAppendFiles(string folderName, string mobileBaseFolder)
        {
            // Used as a stack with AddFirst and RemoveFirst, so subfolders are visited
            // depth-first.
            LinkedList<string> folders = new LinkedList<string>();
            folders.AddFirst(folderName);
            // Files with these extensions are skipped. The Contains check is case-sensitive, so
            // ".XML" is still listed.
            string[] exts = {".xml", ".tfw", ".ovr"};
            string pcRootFolder = Path.Combine(WorkspaceFolder, folderName);
            // Continues numbering after the highest existing Id, so rows from earlier calls keep
            // unique Ids. Every Id must parse as an integer.
            int index = DataTransmissionList.Count == 0 ? 1 : DataTransmissionList.Select(p => int.Parse(p.Id, CultureInfo.InvariantCulture)).Max() + 1;
            while (folders.Count > 0)
            {
                // The first entry is relative to WorkspaceFolder. Subfolders from
                // Directory.GetDirectories come back rooted when WorkspaceFolder is rooted, and
                // Path.Combine returns a rooted second part unchanged.
                string current = Path.Combine(WorkspaceFolder, folders.First.Value);
                folders.RemoveFirst();
                if (!Directory.Exists(current))
                {
                    // Missing folders are skipped silently, so a workspace without one of the
                    // fixed folders just adds no rows.
                    continue;
                }

                Directory.GetDirectories(current).ForEach(p => { folders.AddFirst(p); });
                Directory.GetFiles(current).Where(f => !exts.Contains(Path.GetExtension(f))).ToList().ForEach(p =>
                {
                    // For example, file W\4Tasks\a\b.shp under root W\4Tasks leaves "\a\b.shp",
                    // which gives the target MobileBaseFolder\GeochemMaster\Tasks\a\b.shp.
                    string targetFolder = p.Replace(pcRootFolder, "");
                    DataTransmissionList.Add(new DataTransmissionModel
                    {
                        Id = index.ToString(CultureInfo.InvariantCulture),
                        Content = Path.GetExtension(p),
                        TableName = Path.GetFileNameWithoutExtension(p),
                        SourcePath = p,
                        TargetPath = MobileBaseFolder + "\\" + mobileBaseFolder + targetFolder
                    });
                    index++;
                });
            }
        }

        /// <summary>
        /// Rebuilds the list from fixed GeochemMaster folders on the phone. Each group has its own
        /// target folder and its own rule for reshaping the relative path.
        /// </summary>
        private void ShowMobileToDesktopDataTransmission()
        {
            DataTransmissionList.Clear();
            if (string.IsNullOrEmpty(MobileBaseFolder))
            {
                MessageService.ShowError(localization.GetString("NoMTPdeviceconnectiondetectedString"));
                return;
            }

            WaitHelper.StartWaiting();
            // Field cards are grouped by number and the card-type subfolder is turned into a
            // prefix. For example, "\Card_RgSoil\2group_A\f.txt" becomes
            // "\2group\Card_RgSoil\2group_A\f.txt", then "\2group\2group_A\f.txt", then
            // "\2group\2group_S_A\f.txt".
            MobileAppendFiles(@"GeochemMaster\FieldCards\Card_FieldSheetMap", "5FieldCards", null, path =>
            {
                string titlePath = GroupFormat(path);
                string sampleType = "";
                if (titlePath.Contains(@"Card_RgSd\"))
                {
                    sampleType = "SD_";
                    titlePath = titlePath.Replace(@"Card_RgSd\", "");
                }
                else if (titlePath.Contains(@"Card_RgSoil\"))
                {
                    sampleType = "S_";
                    titlePath = titlePath.Replace(@"Card_RgSoil\", "");
                }
                else if (titlePath.Contains(@"Card_RgRock\"))
                {
                    sampleType = "R_";
                    titlePath = titlePath.Replace(@"Card_RgRock\", "");
                }
                else if (titlePath.Contains(@"Card_RgHMC\"))
                {
                    sampleType = "HMC_";
                    titlePath = titlePath.Replace(@"Card_RgHMC\", "");
                }

                // Inserts the type prefix right after the last "group_" in the path, which is six
                // characters long.
                int index = titlePath.LastIndexOf("group_", StringComparison.OrdinalIgnoreCase);
                return titlePath.Insert(index + 6, sampleType);
            });
            // The list holds only field-card rows at this point, because it was cleared and they
            // were added first. Each row gets a localized card name chosen from its source path,
            // and rows matching no type keep a null name.
            DataTransmissionList.ForEach(p =>
            {
                var sourcePath = p.SourcePath;
                if (sourcePath.Contains("Card_RgSd"))
                {
                    p.TableName = localization.GetString("StreamSedimentSamplingRecordCardString");
                }
                else if (sourcePath.Contains("Card_RgSoil"))
                {
                    p.TableName = localization.GetString("SoilSamplingRecordCardString");
                }
                else if (sourcePath.Contains("Card_RgRock"))
                {
                    p.TableName = localization.GetString("RockSamplingRecordCardString");
                }
                else if (sourcePath.Contains("Card_RgHMC"))
                {
                    p.TableName = localization.GetString("HeavySandSamplingRecordCardString");
                }
            });
            // Both inspection levels are copied with their relative paths unchanged.
            MobileAppendFiles(@"GeochemMaster\QualityCheck\Inspection_L2", @"8QualityCheck\Inspection_L2\Fd_Insp", localization.GetString("FieldQualityCheckString"));
            MobileAppendFiles(@"GeochemMaster\QualityCheck\Inspection_L3", @"8QualityCheck\Inspection_L3\Fd_Insp", localization.GetString("FieldQualityCheckString"));
            // Drops the first folder of the relative path. For example, "\A\B\f" gives
            // Substring(1).IndexOf('\\') = 1, so the result is path.Substring(2) = "\B\f".
            MobileAppendFiles(@"GeochemMaster\QualityCheck\SelfCheck", @"8QualityCheck\Selfcheck", localization.GetString("SelfCheckingTableString"), path =>
            {
                return path.Substring(path.Substring(1).IndexOf('\\') + 1);
            });

            // Adds the "{n}group" or "Others" folder in front of the relative path.
            MobileAppendFiles(@"GeochemMaster\SampleProcess\SampleHandover", "10SampleManage", localization.GetString("DeliverySampleString"), GroupFormat);
            MobileAppendFiles(@"GeochemMaster\GPSVerification", "3GPSVerification", localization.GetString("GpsCheckTableString"), path =>
            {
                return path.Substring(path.Substring(1).IndexOf('\\') + 1);
            });

            // Photo folders become one row per day folder, not per file, and are copied later with
            // DownloadFolder.
            string imageRootFoler = Path.Combine(MobileBaseFolder, @"GeochemMaster\Images\Card_FieldSheetMap");
            if (MediaDevice.DirectoryExists(imageRootFoler))
            {
                string tableName = localization.GetString("photos");
                string[] imageFolders = MediaDevice.GetDirectories(imageRootFoler);
                // The label depends only on whether the thread culture is zh-CN.
                string tableContent = Thread.CurrentThread.CurrentCulture.Name.Equals("zh-cn", StringComparison.OrdinalIgnoreCase) ? "照片视频" : "Photo video";
                // Continues numbering after all rows added so far.
                var index = DataTransmissionList.Count == 0 ? 1 : DataTransmissionList.Select(p => int.Parse(p.Id, CultureInfo.InvariantCulture)).Max() + 1;
                foreach (var folder in imageFolders)
                {
                    // Only group folders whose name has digits followed by "group" are listed.
                    if (!groupRegex1.IsMatch(folder))
                    {
                        continue;
                    }

                    string[] days = MediaDevice.GetDirectories(folder);
                    foreach (var day in days)
                    {
                        // The target keeps the day path from the group folder name onward and
                        // places it under 7Images in the workspace.
                        DataTransmissionList.Add(new DataTransmissionModel
                        {
                            Id = index.ToString(CultureInfo.InvariantCulture),
                            Content = tableContent,
                            TableName = tableName,
                            SourcePath = day,
                            TargetPath = WorkspaceFolder + "\\7Images\\" + day.Substring(day.IndexOf(groupRegex1.Match(day).Value, StringComparison.Ordinal))
                        });
                        index++;
                    }
                }
            }

            // Track files move their first folder into the file's group name. For example,
            // "\T1\3group_A\f.gpx" loses the segment "T1\" and becomes
            // "\3group\3group_T1_A\f.gpx".
            MobileAppendFiles(@"GeochemMaster\Tracks", "6Tracks", localization.GetString("TrackFileString"), path =>
            {
                string result = GroupFormat(path).Replace(path.Substring(1, path.Substring(1).IndexOf('\\') + 1), "");
                int index = result.LastIndexOf("group_", StringComparison.OrdinalIgnoreCase);
                return result.Insert(index + 6, path.Substring(1, path.Substring(1).IndexOf('\\')) + "_");
            });
            // Closed only on the normal path, after every group has been listed.
            WaitHelper.CloseWaiting();
        }

        /// <summary>
        /// Puts a group folder in front of a relative path that starts with a backslash. For
        /// example, a path holding "12组" or "12group" gets "\12group", and a path with neither gets
        /// "\Others".
        /// </summary>
        private string GroupFormat(string p)
        {
            var match = groupRegex.Match(p);
            if (match.Success)
            {
                return $"\\{Regex.Match(match.Value, @"[0-9]{1,}").Value}group{p}";
            }

            match = groupRegex1.Match(p);
            if (match.Success)
            {
                return $"\\{Regex.Match(match.Value, @"[0-9]{1,}").Value}group{p}";
            }

            return $"\\Others{p}";
        }

        /// <summary>
        /// Same depth-first walk as DesktopAppendFiles, but on the phone through MediaDevice. It
        /// has no extension filter, and an optional formatter reshapes each relative path before it
        /// is appended to pcBaseFolder.
        /// </summary>
        private void MobileAppendFiles(string folderName, string pcBaseFolder, string tableName, Func<string, string> formatter = null)
        {
            LinkedList<string> folders = new LinkedList<string>();
            folders.AddFirst(folderName);
            string mobileRootFolder = Path.Combine(MobileBaseFolder, folderName);
            // Continues numbering after the highest existing Id so the groups added one after
            // another do not clash.
            int index = DataTransmissionList.Count == 0 ? 1 : DataTransmissionList.Select(p => int.Parse(p.Id, CultureInfo.InvariantCulture)).Max() + 1;
            while (folders.Count > 0)
            {
                string current = Path.Combine(MobileBaseFolder, folders.First.Value);
                folders.RemoveFirst();
                if (!MediaDevice.DirectoryExists(current))
                {
                    continue;
                }

                // Subfolders are pushed as GetDirectories returns them. The Path.Combine above
                // handles both the relative first entry and these.
                MediaDevice.GetDirectories(current).ForEach(p => { folders.AddFirst(p); });
                MediaDevice.GetFiles(current).ForEach(p =>
                {
                    string sourcePath = p.Replace(mobileRootFolder, "");
                    // With no formatter, the relative path is used unchanged.
                    string targetFolder = formatter?.Invoke(sourcePath) ?? sourcePath;
                    DataTransmissionList.Add(new DataTransmissionModel
                    {
                        Id = index.ToString(CultureInfo.InvariantCulture),
                        Content = Path.GetExtension(p),
                        TableName = tableName,
                        SourcePath = p,
                        TargetPath = WorkspaceFolder + "\\" + pcBaseFolder + targetFolder
                    });
                    index++;
                });
            }
        }

        public DelegateCommand<DataTransmissionModel> ChangeSourcePathCommand => new DelegateCommand<DataTransmissionModel>(p =>
        {
            var item = new StorageItemPicker(p.SourcePath).PickItem();
            if (item != null)
            {
                // Stores a file or folder full path, or a drive name. A picked item of any other
                // type stores null.
                p.SourcePath = (item.Source as FileInfo)?.FullName ?? (item.Source as DirectoryInfo)?.FullName ?? (item.Source as DriveInfo)?.Name;
            }
        });

        /// <summary>
        /// Works the same way as ChangeSourcePathCommand, but for the target path.
        /// </summary>
        public DelegateCommand<DataTransmissionModel> ChangeTargetPathCommand => new DelegateCommand<DataTransmissionModel>(p =>
        {
            var item = new StorageItemPicker(p.TargetPath).PickItem();
            if (item != null)
            {
                p.TargetPath = (item.Source as FileInfo)?.FullName ?? (item.Source as DirectoryInfo)?.FullName ?? (item.Source as DriveInfo)?.Name;
            }
        });

        private bool loading;

        public DelegateCommand DataTransmissionCommand => new DelegateCommand(async () =>
        {
            // This stops a second transfer from starting while one is running. The flag is reset
            // when a run ends, whether or not it throws.
            if (loading)
            {
                return;
            }
            if (DataTransmissionList.Count == 0)
            {
                return;
            }

            // A bad IP raises InvalidOperationException here and no copy starts.
            try
            {
                MediaDevice.RemoteIp = MobileIp;
            }
            catch (InvalidOperationException ex)
            {
                MessageService.ShowError(ex.Message);
                return;
            }
            if (string.IsNullOrEmpty(MobileBaseFolder))
            {
                MessageService.ShowError(localization.GetString("NoMTPdeviceconnectiondetectedString"));
                return;
            }
            // loading is set inside this block and reset in finally. An exception from the copy
            // still clears the wait dialog and lets a later run start, but the completion message
            // is skipped.
            if (DataTransmissionList.Count > 0 && MediaDevice != null)
            {
                loading = true;
                WaitHelper.StartWaiting();
                try
                {
                    if (DataTransmissionMode == 0)
                    {
                        await DesktopUploadToMobileAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        await MobileUploadToDesktopAsync().ConfigureAwait(true);
                    }
                }
                finally
                {
                    WaitHelper.CloseWaiting();
                    loading = false;
                }
                MessageService.ShowMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("TransmissionCompleteString"));
            }
        });

        #region 下传工程文件

        /// <summary>
        /// Copies each checked row from the desktop to the phone on a thread-pool task. A row whose
        /// source is a folder sends only that folder's top-level files into TargetPath.
        /// </summary>
        private Task DesktopUploadToMobileAsync()
        {
            return Task.Run(() =>
            {
                // Iterates over a copy of the checked rows, because rows are removed from
                // DataTransmissionList while the loop runs.
                foreach (var item in DataTransmissionList.Where(p => p.IsChecked).ToLinkedList())
                {
                    if (File.Exists(item.SourcePath))
                    {
                        //如果存在先删除
                        if (MediaDevice.FileExists(item.TargetPath))
                        {
                            MediaDevice.DeleteFile(item.TargetPath);
                        }

                        string parentFolder = Path.GetDirectoryName(item.TargetPath);
                        if (!MediaDevice.DirectoryExists(parentFolder))
                        {
                            MediaDevice.CreateDirectory(parentFolder);
                        }

                        MediaDevice.UploadFile(item.SourcePath, item.TargetPath);
                    }
                    else if (Directory.Exists(item.SourcePath))
                    {
                        // Not recursive, so files in subfolders of a picked folder are not sent.
                        Directory.GetFiles(item.SourcePath).ForEach(f =>
                        {
                            string name = Path.GetFileName(f);
                            string parentFolder = item.TargetPath;
                            if (!MediaDevice.DirectoryExists(parentFolder))
                            {
                                MediaDevice.CreateDirectory(parentFolder);
                            }

                            MediaDevice.UploadFile(f, item.TargetPath + "\\" + name);
                        });
                    }

                    // The collection is bound to the UI, so it is changed only through the
                    // dispatcher. A row is removed even when its source no longer exists, and an
                    // exception leaves the remaining rows in place.
                    Application.Current.Dispatcher.Invoke(() => DataTransmissionList.Remove(item));
                }
            });
        }

        #endregion

        #region 上传手机前台数据
        
        /// <summary>
        /// Mirror of DesktopUploadToMobileAsync for phone to desktop. Photo day folders and picked
        /// folders are copied whole with DownloadFolder.
        /// </summary>
        private Task MobileUploadToDesktopAsync()
        {
            return Task.Run(() =>
            {
                foreach (var item in DataTransmissionList.Where(p => p.IsChecked).ToLinkedList())
                {
                    if (MediaDevice.FileExists(item.SourcePath))
                    {
                        //如果存在先删除
                        if (File.Exists(item.TargetPath))
                        {
                            File.Delete(item.TargetPath);
                        }

                        string parentFolder = Path.GetDirectoryName(item.TargetPath);
                        if (!Directory.Exists(parentFolder))
                        {
                            Directory.CreateDirectory(parentFolder);
                        }

                        MediaDevice.DownloadFile(item.SourcePath, item.TargetPath);
                    }
                    else if (MediaDevice.DirectoryExists(item.SourcePath))
                    {
                        // Folder rows, such as the per-day image rows, go to TargetPath as a
                        // whole.
                        MediaDevice.DownloadFolder(item.SourcePath, item.TargetPath);
                    }

                    // Removes the handled row on the UI thread. Checked rows left after an
                    // exception can be sent again.
                    Application.Current.Dispatcher.Invoke(() => DataTransmissionList.Remove(item));
                }
            });
        }
        
        #endregion

        #endregion
    }
}
