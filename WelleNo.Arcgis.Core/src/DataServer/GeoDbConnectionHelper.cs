/*
 * Opens an ArcGIS geodatabase workspace from a type name and a semicolon-separated KEY=value
 * connection string. ConnectToGeoDb first runs ParseConnectionString to fill the instance's
 * connection properties. It then either treats the whole string as the path of a personal or file
 * geodatabase, or builds an SDE property set in ConnectToRemoteSde. A successful connect stores
 * the opened workspace in CurrentWorkspace. Success is reported either through that property or
 * through the message text of the returned IWorkspaceModel. Properties persist across calls, so a
 * key missing from a later string keeps its earlier value.
 */
using System;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Utility.Common;


namespace WelleNo.Arcgis.Core.DataServer
{
    /// <summary>
    /// An instance holds one set of connection parameters that ParseConnectionString fills and the
    /// connect methods read. To reuse it for another database, pass a string that names every key
    /// or set each property again.
    /// </summary>
    public class GeoDbConnectionHelper
    {
        /// <summary>
        /// Backing field for Service; ParseConnectionString writes it directly, which has the same
        /// effect as the setter.
        /// </summary>
        private string _service = null;

        /// <summary>
        /// Only IsDirectConnection gets a value here; every string property starts null until
        /// parsed or set.
        /// </summary>
        public GeoDbConnectionHelper()
        {
            IsDirectConnection = true;
        }

        #region Peorpty区

        /// <summary>
        /// SDE数据库服务器名或服务器IP
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// SDE数据库服务端口
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// SDE服务名，Oracle及Sqlserver
        /// </summary>
        public string Service
        {
            get { return _service; }
            set { _service = value; }
        }

        /// <summary>
        /// SDE连接的数据库名
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// SDE数据库登陆用户名
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// SDE据密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// SDE默认"sde.DEFAULT"
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 直接连接or服务连接
        /// </summary>
        public bool IsDirectConnection { get; set; }

        /// <summary>
        /// 当前连接工作空间
        /// </summary>
        public IWorkspace CurrentWorkspace { get; private set; }

        #endregion

        /// <summary>
        /// 根据数据库工作空间类型及连接字符创返回工作空间
        /// </summary>
        /// <param name="type"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public bool ConnectToGeoDb(string type, string connectionString)
        {
            // Parsing runs for every type, MDB and GDB included, whose Database value is then
            // overwritten below; a plain path with no matching KEY= segment sets nothing.
            ParseConnectionString(connectionString);

            IWorkspaceModel model = null;
            // Matching is exact and case-sensitive. A type outside these five leaves model null
            // and CurrentWorkspace untouched, so the result then depends on whatever workspace an
            // earlier call left.
            switch (type)
            {
                case "MDB":
                    // For file databases the entire connectionString is the path, e.g.
                    // ConnectToGeoDb("GDB", @"D:\data\city.gdb") opens that folder as a file
                    // geodatabase; the returned workspace is read back through CurrentWorkspace.
                    Database = connectionString;
                    this.ConnectToPersonalGdb();
                    break;

                case "GDB":
                    Database = connectionString;
                    this.ConnectToFileGdb();
                    break;

                case "PostgreSqlSde":
                    model = this.ConnectToRemoteSde("PostgreSqlSde");
                    break;

                case "OracleSde":
                    model = this.ConnectToRemoteSde("OracleSde");
                    break;

                case "SqlServerSde":
                    model = this.ConnectToRemoteSde("SqlServerSde");
                    break;
            }

            // Only the SDE branches produce a model, and its message is the success text only when
            // ConnectToRemoteSde finished its try block; otherwise it holds the exception message.
            if (model != null)
            {
                // This exception text and any other non-success message both end in false.
                if (model.ExcuteMeassage == "异常来自 HRESULT:0x8004021A")
                {
                    return false;
                }

                if(model.ExcuteMeassage == "读取成功")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                // File-based branches report through CurrentWorkspace, which their connect methods
                // set to null on failure.
                return this.CurrentWorkspace != null ? true : false;
            }
        }

        /// <summary>
        /// 解析连接字符串，分解参数
        /// </summary>
        /// <param name="connectionString"></param>
        public void ParseConnectionString(string connectionString)
        {
            // Keys are matched by case-sensitive prefix, so "server=x" is ignored, and a repeated
            // key overwrites the earlier value. Properties whose key is absent are not cleared. An
            // empty string sets nothing, and so does the empty last segment left by a trailing
            // ';'.
            try
            {
                // Pairs are split on ';' and each value is the text after the first '='; a value
                // that itself holds ';' is cut short.
                string[] param = connectionString.Split(';');
                foreach (string ss in param)
                {
                    if (ss.StartsWith("SERVER"))
                    {
                        // Splitting with a count of 2 keeps later '=' signs in the value, so
                        // "PASSWORD=a=b" gives "a=b". A segment that starts with a key but has no
                        // '=' makes GetValue(1) throw, and the catch below stops the loop; values
                        // already set remain.
                        this.Server = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("PORT"))
                    {
                        this.Port = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("SERVICE"))
                    {
                        this._service = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("DATABASE"))
                    {
                        this.Database = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("USER"))
                    {
                        this.User = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("PASSWORD"))
                    {
                        this.Password = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                    if (ss.StartsWith("VERSION"))
                    {
                        this.Version = ss.Split(new[] { '=' }, 2).GetValue(1).ToString();
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                // A null connectionString also lands here. The error is only logged at Debug
                // level, and the method returns normally, giving the caller no failure signal.
                LogHelper.Debug("ParseConnectionString出错：", e);
            }
            
        }

        /// <summary>
        /// 连接到个人数据库
        /// </summary>
        /// <returns></returns>
        public IWorkspace ConnectToPersonalGdb()
        {
            try
            {
                // Database must already hold the .mdb path, set by ConnectToGeoDb or by the
                // caller, because it is the only property passed to the factory.
                AccessWorkspaceFactoryClass pAccessWSF = new AccessWorkspaceFactoryClass();
                IPropertySet pPropertySet = new PropertySetClass();
                pPropertySet.SetProperty("DATABASE", Database);
                IWorkspace pWorkspace = pAccessWSF.Open(pPropertySet, 0);
                CurrentWorkspace = pWorkspace;
                return pWorkspace;
            }
            catch (Exception ex)
            {
                LogHelper.Debug("ConnectToPersonalGDB出错：", ex);
                // Clearing CurrentWorkspace on failure lets ConnectToGeoDb's null check report
                // false instead of a workspace left by an earlier call.
                this.CurrentWorkspace = null;
                return null;
            }
        }

        /// <summary>
        /// 连接到文件数据库
        /// </summary>
        /// <returns></returns>
        public IWorkspace ConnectToFileGdb()
        {
            try
            {
                // Same pattern as the personal database but with the file geodatabase factory;
                // Database must be the .gdb folder path.
                FileGDBWorkspaceFactory pWorkspaceFactory = new FileGDBWorkspaceFactoryClass();
                IPropertySet pPropertySet = new PropertySetClass();
                pPropertySet.SetProperty("DATABASE", Database);
                IWorkspace pWorkspace = pWorkspaceFactory.Open(pPropertySet, 0);
                CurrentWorkspace = pWorkspace;
                return pWorkspace;
            }
            catch (Exception ex)
            {
                LogHelper.Debug("ConnectToFileGDB出错：", ex);
                this.CurrentWorkspace = null;
                return null;
            }
        }

        /// <summary>
        /// 连接到远程SDE数据库
        /// </summary>
        /// <returns></returns>
        public IWorkspaceModel ConnectToRemoteSde(string type)
        {
            // A model is returned on every path; callers tell success from failure by
            // ExcuteMeassage.
            IWorkspaceModel lmodel = new IWorkspaceModel();
            try
            {
                IWorkspaceFactory pWorkspaceFactory = new SdeWorkspaceFactoryClass();
                IPropertySet pPropertySet = new PropertySetClass();

                IWorkspace lWorkspace = null;
                // type is an SdeType member name. Each case fills SERVER, INSTANCE, USER,
                // PASSWORD, AUTHENTICATION_MODE=DBMS and VERSION, and only PostgreSQL and SQL
                // Server also set DATABASE.
                switch (type)
                {
                    case "PostgreSqlSde":
                        pPropertySet.SetProperty("SERVER", Server);
                        // Example: Server "gis01" and Port "5432" give INSTANCE
                        // "sde:postgresql:gis01,5432". A null or empty Version, as from
                        // "VERSION=", falls back to sde.DEFAULT.
                        pPropertySet.SetProperty("INSTANCE", "sde:postgresql:" + Server + "," + Port);
                        pPropertySet.SetProperty("DATABASE", Database);
                        pPropertySet.SetProperty("USER", User);
                        pPropertySet.SetProperty("PASSWORD", Password);
                        pPropertySet.SetProperty("AUTHENTICATION_MODE", "DBMS");
                        pPropertySet.SetProperty("VERSION", string.IsNullOrEmpty(Version) ? "sde.DEFAULT" : Version);
                        lWorkspace = pWorkspaceFactory.Open(pPropertySet, 0);
                        break;

                    case "SqlServerSde":
                        pPropertySet.SetProperty("SERVER", Server);
                        // Here Service names the SQL Server instance: Server "gis01" and Service
                        // "inst1" give "sde:sqlserver:gis01\inst1", and Port is not read.
                        pPropertySet.SetProperty("INSTANCE", "sde:sqlserver:" + Server + @"\" + Service);
                        pPropertySet.SetProperty("DATABASE", Database);
                        pPropertySet.SetProperty("USER", User);
                        pPropertySet.SetProperty("PASSWORD", Password);
                        pPropertySet.SetProperty("AUTHENTICATION_MODE", "DBMS");
                        pPropertySet.SetProperty("VERSION", string.IsNullOrEmpty(Version) ? "sde.DEFAULT" : Version);
                        lWorkspace = pWorkspaceFactory.Open(pPropertySet, 0);
                        break;

                    case "OracleSde":
                        pPropertySet.SetProperty("SERVER", Server);
                        // For Oracle, Service follows a '/': "gis01" and "orcl" give
                        // "sde:oracle11g:gis01/orcl"; Database and Port are not read.
                        pPropertySet.SetProperty("INSTANCE", "sde:oracle11g:" + Server + "/" + Service);
                        pPropertySet.SetProperty("USER", User);
                        pPropertySet.SetProperty("PASSWORD", Password);
                        pPropertySet.SetProperty("AUTHENTICATION_MODE", "DBMS");
                        pPropertySet.SetProperty("VERSION", string.IsNullOrEmpty(Version) ? "sde.DEFAULT" : Version);
                        lWorkspace = pWorkspaceFactory.Open(pPropertySet, 0);
                        break;
                }

                // Reached only when Open did not throw. A type matching no case leaves lWorkspace
                // null, yet the model still carries the success text.
                CurrentWorkspace = lWorkspace;
                lmodel.Workspace = lWorkspace;
                lmodel.ExcuteMeassage = "读取成功";
            }
            catch (Exception ex)
            {
                // On failure CurrentWorkspace is left as it was, keeping any workspace from an
                // earlier call. The exception message goes back to the caller and is logged at
                // Error level.
                lmodel.Workspace = null;
                lmodel.ExcuteMeassage = ex.Message;
                LogHelper.Error("ConnectToRemoteSDE出错：", ex);
            }
            return lmodel;
        }
    }
}
