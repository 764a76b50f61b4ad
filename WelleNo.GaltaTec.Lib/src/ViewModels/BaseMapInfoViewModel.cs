/*
 * Backs the dialog that adds or edits one base map entry. The constructor builds a working copy of
 * the entry, or a new one with defaults. It then sets SelectedServiceType once while IfFirst is
 * still true, which loads the stored OnlineUrl into the editable HostUrl, ServiceName and
 * IfDirectCon fields. Later service type changes clear HostUrl and switch the two visibility flags
 * between the generic URL input and the MapServer input. TestCommand and ConfirmCommand both run
 * TryTest, which probes the local file and the chosen service. Only ConfirmCommand raises
 * BaseMapInfoChanged, when Type and Name are filled and the probe succeeds, so the owner can store
 * the copy.
 */
using WelleNo.Arcgis.Core;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using System;
using DevExpress.Mvvm;
using System.Windows;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelleNo.Arcgis.Core.Model;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 底图信息ViewModel
    /// </summary>
    internal class BaseMapInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Both flags start collapsed; the SelectedServiceType setter sets them for each service
        /// type it handles.
        /// </summary>
        private Visibility visibleOther = Visibility.Collapsed;
        private Visibility visibleMapServer = Visibility.Collapsed;

        /// <summary>
        /// 其他底图添加可见
        /// </summary>
        public Visibility VisibleOther 
        {
            get { return visibleOther; } 
            set { SetProperty(ref visibleOther, value, () => RaisePropertiesChanged(nameof(VisibleOther))); } 
        }

        /// <summary>
        /// MapServer底图添加可见
        /// </summary>
        public Visibility VisibleMapServer
        {
            get { return visibleMapServer; }
            set { SetProperty(ref visibleMapServer, value, () => RaisePropertiesChanged(nameof(VisibleMapServer))); }
        }

        /// <summary>
        /// True only while the constructor runs, so that the setter parses the stored OnlineUrl
        /// into the edit fields once; after that, a type change clears HostUrl instead.
        /// </summary>
        private bool IfFirst = true;

        private string selectedServiceType;
        /// <summary>
        /// 选择服务类型
        /// </summary>
        public string SelectedServiceType
        {
            get
            {
                return selectedServiceType;
            }
            set
            {
                SetProperty(ref selectedServiceType, value, () => RaisePropertiesChanged(nameof(SelectedServiceType)));

                // Writes the choice straight into the working copy, so TryTest and the owner see
                // the same ServiceType as the selector.
                BaseMapInfo.ServiceType = value;
                // A change made by the user empties HostUrl, so an address typed for one kind of
                // service does not carry over to another; during construction the value is kept so
                // it can be filled from OnlineUrl.
                if (!IfFirst)
                {
                    HostUrl = "";
                }
                switch (value)
                {
                    case "OnlineMap":
                        VisibleOther = Visibility.Collapsed;
                        VisibleMapServer = Visibility.Collapsed;
                        // OnlineMap has no address input, so the stored URL is cleared; TryTest
                        // counts this type as reachable without sending any request.
                        BaseMapInfo.OnlineUrl = "";
                        break;
                    case "WMS":
                    case "WMTS":
                    case "WCS":
                    case "ImageServer":
                        {
                            VisibleOther = Visibility.Visible;
                            VisibleMapServer = Visibility.Collapsed;

                            if (IfFirst)
                            {
                                // For these four types OnlineUrl holds the plain service address,
                                // which is copied once into the editable field.
                                HostUrl = BaseMapInfo.OnlineUrl;
                            }
                        }
                        break;
                    case "MapServer":
                        {
                            VisibleOther = Visibility.Collapsed;
                            VisibleMapServer = Visibility.Visible;
                            if (IfFirst)
                            {
                                // MapServer entries store OnlineUrl as host;service name;True or
                                // False, which is the format TryTest writes. For example,
                                // host;Layers;True gives HostUrl host, ServiceName Layers and a
                                // direct connection. The string needs at least three parts here.
                                var linkUrl = BaseMapInfo.OnlineUrl.Split(';').ToArray();
                                HostUrl = linkUrl[0];

                                ServiceName = linkUrl[1];
                                // bool.ToString() gives True, which matches what
                                // IfDirectCon.ToString() writes when the entry is tested; any
                                // other third part counts as not direct.
                                if (linkUrl[2] == true.ToString())
                                {
                                    IfDirectCon = true;
                                }
                                else
                                {
                                    ifDirectCon = false;
                                }
                            }
                        }
                        break;
                    // The one listed type with no case here falls through and leaves both
                    // visibility flags as they were.
                    default:
                        break;
                }
            }
        }

        private string hostUrl;
        /// <summary>
        /// hostUrl
        /// </summary>
        public string HostUrl
        {
            get { return hostUrl; }
            set { SetProperty(ref hostUrl, value, () => RaisePropertiesChanged(nameof(HostUrl))); }
        }

        private string serviceName;
        /// <summary>
        /// 服务名称
        /// </summary>
        public string ServiceName
        {
            get { return serviceName; }
            set { SetProperty(ref serviceName, value, () => RaisePropertiesChanged(nameof(ServiceName))); }
        }

        private bool ifDirectCon;
        /// <summary>
        /// 是否直连
        /// </summary>
        public bool IfDirectCon
        {
            get { return ifDirectCon; }
            set { SetProperty(ref ifDirectCon, value, () => RaisePropertiesChanged(nameof(IfDirectCon))); }
        }

        /// <summary>
        /// 底图信息
        /// </summary>
        public BaseMapInfo BaseMapInfo { get; }

        /// <summary>
        /// BaseMapInfoChanged
        /// </summary>
        public event EventHandler<BaseMapInfo> BaseMapInfoChanged;

        /// <summary>
        /// Localization
        /// </summary>
        private ILocalization Localization { get; }

        /// <summary>
        /// 底图类型
        /// </summary>
        public string[] TypeList { get; }

        /// <summary>
        /// 服务类型
        /// </summary>
        public string[] ServeiceTypes { get; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="info"></param>
        public BaseMapInfoViewModel(BaseMapInfo info = null)
        {
          
            // Localization is resolved from the plugin host instead of being passed in, so it must
            // be registered before this view model is built; both type lists below depend on it.
            Localization = AppHost.Current.PluginProvider.Get<ILocalization>();

            // TypeList holds localized names, so the default Type of a new entry is the image type
            // name in the current language.
            TypeList = new[] { Localization.GetString("ImageString"), Localization.GetString("TerrainString"), Localization.GetString("VectorString") };
            // Order matters: the first entry, OnlineMap, becomes the ServiceType of a new entry.
            ServeiceTypes = new[] { "OnlineMap", "WMS", "WMTS", "WCS", "ImageServer", "MapServer","GoogleMap" };
            if (info == null)
            {
                // With no input entry, a new one gets a fresh GUID, the first type, default
                // ellipsoid and projection, and no default mark; nothing is stored here.
                BaseMapInfo = new BaseMapInfo
                {
                    ID = Guid.NewGuid().ToString(),
                    Type = TypeList.FirstOrDefault(),
                    Ellipsoid = "WGS 1984",
                    Project= Localization.GetString("GaussKrugerProjectionString"),
                    ServiceType= ServeiceTypes.FirstOrDefault(),
                    BoolIfDefault= false
                };
            }
            else
            {
                // Editing works on a copy made field by field, so closing the dialog without
                // confirming leaves the caller's object as it was.
                BaseMapInfo = new BaseMapInfo()
                {
                    ID = info.ID,
                    Type= info.Type,
                    Name= info.Name,
                    Ellipsoid= info.Ellipsoid,
                    Project= info.Project,
                    LocalAddress= info.LocalAddress,
                    ServiceType= info.ServiceType,
                    OnlineUrl= info.OnlineUrl,
                    Left= info.Left,
                    Right= info.Right,
                    Top= info.Top,
                    Bottom= info.Bottom,
                    BoolIfDefault= info.BoolIfDefault,
                    Description= info.Description
                };
            }
            // Runs the setter while IfFirst is still true. This sets the visibility flags and
            // fills HostUrl, ServiceName and IfDirectCon from the stored OnlineUrl, so it must
            // come before the next line.
            SelectedServiceType = BaseMapInfo.ServiceType;
            // From here on, a change of service type resets HostUrl.
            IfFirst = false;
        }

        /// <summary>
        /// 选择本地文件
        /// </summary>
        public DelegateCommand SelectFileCommand =>  new DelegateCommand(() =>
        {
            // The dialog is disposed after use; the working copy gets the path only when the user
            // confirms one of the listed image types with OK.
            using (var d = new OpenFileDialog())
            {
                d.Title = Localization.GetString("SelectBaseMapDataString");
                d.Filter = "(*.tif)|*.tif|(*.jpg)|*.jpg|(*.tiff)|*.tiff|(*.bmp)|*.bmp";
                d.Multiselect = false;
                if (d.ShowDialog() == DialogResult.OK)
                {
                    BaseMapInfo.LocalAddress = d.FileName;
                }
            }
        });

        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand => new DelegateCommand<Window>(p => p.Close());

        /// <summary>
        /// 确定
        /// </summary>
        public DelegateCommand<Window> ConfirmCommand => new DelegateCommand<Window>(async w =>
        {
            // Type and Name are the only required fields; other fields are not checked before the
            // connection test.
            if (!string.IsNullOrEmpty(BaseMapInfo.Type) && !string.IsNullOrEmpty(BaseMapInfo.Name))
            {
                // Passing false suppresses the result message, so a failed test on confirm shows
                // nothing and does not notify the owner.
                if (await TryTest(false))
                {
                    // The owner receives the working copy and is responsible for storing it and
                    // closing the window; this command never closes it.
                    BaseMapInfoChanged?.Invoke(this, BaseMapInfo);
                }
            }
            else
            {
                MessageService.ShowError(Localization.GetString("PleaseEnterRequiredItemsString"));
            }
        });

        /// <summary>
        /// 测试
        /// </summary>
        public DelegateCommand TestCommand => new DelegateCommand(async () =>
        {
            // Shows a success or failure message but never notifies the owner.
            await TryTest(true);
        });
        /// <summary>
        /// TryTest
        /// </summary>
        /// <param name="iftest">是否启动测试弹窗</param>
        /// <returns></returns>
        private async Task<bool> TryTest(bool iftest)
        {
            // The busy indicator is closed at the end on every path, because both probe blocks
            // catch their exceptions.
            WaitHelper.StartWaiting();
            var successed = false;

            // The result from the local file survives only if the service type matches no case
            // below, or if that probe throws before assigning; otherwise the listed types
            // overwrite it.
            if (!string.IsNullOrEmpty(BaseMapInfo.LocalAddress))
            {
                try
                {
                    var mapserver = Arcgis.Core.DataServer.MapDataServer.FromPath(BaseMapInfo.LocalAddress);
                    // Success is judged by comparing the returned message text with a fixed
                    // success string; any other text or an exception counts as failure, and the
                    // service probes below use the same rule.
                    successed = mapserver.ExcuteMeassage == "读取成功";
                }
                catch (Exception ex)
                {

                }
            }

            try
            {
                switch (BaseMapInfo.ServiceType)
                {
                    case "GoogleMap":
                        // Any HTTP response counts as success whatever its status code, because
                        // GetAsync does not throw on error statuses; only an exception, such as an
                        // unreachable host, leaves the earlier value.
                        using (HttpClient httpClient = new HttpClient())
                        {
                            await httpClient.GetAsync(new Uri("http://mt3.google.cn"));
                            successed = true;
                        }
                        break;

                    case "OnlineMap":
                        successed = true;
                        break;

                    case "WMS":
                        // The four generic services read their address from BaseMapInfo.OnlineUrl,
                        // not from HostUrl.
                        var wmsLayerModel = Arcgis.Core.DataServer.MapServer.ReadWmsServer(BaseMapInfo.OnlineUrl, BaseMapInfo.ServiceType);
                        successed = wmsLayerModel.ExcuteMeassage == "读取成功";
                        break;
                    case "WMTS":
                        var wmtsLayerModel = Arcgis.Core.DataServer.MapServer.ReadWmtsServer(BaseMapInfo.OnlineUrl, BaseMapInfo.ServiceType);
                        successed = wmtsLayerModel.ExcuteMeassage == "读取成功";
                        break;
                    case "WCS":
                        var wcsLayerModel = Arcgis.Core.DataServer.MapServer.ReadWcsServer(BaseMapInfo.OnlineUrl, BaseMapInfo.ServiceType);
                        successed = wcsLayerModel.ExcuteMeassage == "读取成功";
                        break;
                    case "ImageServer":
                        var imageserverModel = Arcgis.Core.DataServer.MapServer.ReadImageServer(BaseMapInfo.OnlineUrl, BaseMapInfo.ServiceType);
                        successed = imageserverModel.ExcuteMeassage == "读取成功";
                        break;
                    case "MapServer":// 格式IP;服务名;直连/非直连
                        // Rebuilds OnlineUrl from the edit fields before probing, so the saved
                        // entry carries the string the setter parses. For example, host h, service
                        // S and no direct connection give h;S;False. The rebuild happens even if
                        // the probe then fails.
                        BaseMapInfo.OnlineUrl = HostUrl + ";" + serviceName + ";" + IfDirectCon.ToString();
                        var mapserverModel = Arcgis.Core.DataServer.MapServer.ReadMapServer(HostUrl, ServiceName, IfDirectCon);
                        successed = mapserverModel.ExcuteMeassage == "读取成功";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
            WaitHelper.CloseWaiting();
            // Only the test command shows the outcome; confirm relies on the returned flag.
            if (iftest)
            {
                MessageService.ShowMessage(successed ? Localization.GetString("BasemapConnectTestSuccessString") : Localization.GetString("BasemapConnectTestFailString"));
            }
            return successed;
        }
    }
}
