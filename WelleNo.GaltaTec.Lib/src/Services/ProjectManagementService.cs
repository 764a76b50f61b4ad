/*
 * Prepares a project's workspace on disk and exports project and personnel data to a spreadsheet.
 * BuildProjectFolder picks a project, by default the last stored one, and creates a fixed folder
 * tree under that project's folder. If the project names a database, it seeds a SQLite file from
 * the Configs template. It then points DbHelper, the sqlite source extension and the encoded
 * Configs/DBConnectInfo.txt at that file. BuildProjectInfoFileAsync fills a ProjectInfo table and
 * a GroupInfo table from projects, users and check groups, then writes both to
 * 4Tasks/ProjectInfo.xls under the last project's folder.
 */
using PWMIS.DataProvider.Data;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <summary>
    /// 工程管理服务
    /// </summary>
    class ProjectManagementService : ServiceBase<ItemInfo>, IProjectManagement
    {
        /// <summary>
        /// With no argument and no stored project, prj stays null, so only the folder tree is
        /// built. An IOException during creation is swallowed and the folder path is still
        /// returned.
        /// </summary>
        public string BuildProjectFolder(ItemInfo prj = null)
        {
            if (prj == null)
            {
                prj = GetAll().LastOrDefault();
            }

            // Without a project folder, the root is the first three characters of the application
            // base directory plus workarea; for example, base D:\App\bin\ gives D:\workarea.
            string folder =
            prj?.Folder ?? AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + "workarea";
            // These subfolders are created relative to the root. Nested entries such as
            // 8QualityCheck\Inspection_L2\Fd_Insp\Tasks would also create their parents, and
            // 9SampleDB must exist before the database copy below.
            var txtFilds = new string[]
            {
                "1Basicmap",
                "2Deployment",
                "3GPSVerification",
                "4Tasks",
                "5FieldCards",
                "9SampleDB",
                "7Images",
                "6Tracks",
                "8QualityCheck",
                "8QualityCheck\\Selfcheck",
                "8QualityCheck\\Mutualcheck",
                "8QualityCheck\\Inspection_L2",
                "8QualityCheck\\Inspection_L2\\In_Insp",
                "8QualityCheck\\Inspection_L2\\Fd_Insp",
                "8QualityCheck\\Inspection_L2\\Fd_Insp\\Tasks",
                "8QualityCheck\\Inspection_L3",
                "8QualityCheck\\Inspection_L3\\In_Insp",
                "8QualityCheck\\Inspection_L3\\Fd_Insp",
                "8QualityCheck\\Inspection_L3\\Fd_Insp\\Tasks",
                "10SampleManage",
                "11Delivery"
            };

            try
            {
                //创建目录
                txtFilds.Select(p => Path.Combine(folder, p))
                    .Where(p => !Directory.Exists(p))
                    .ForEach(p => Directory.CreateDirectory(p));

                // 创建数据库
                if (prj != null && !string.IsNullOrWhiteSpace(prj.DbName))
                {
                    string jsonInfoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs",
                        "DBConnectInfo.txt");

                    // The database file is named after DbName inside 9SampleDB; for example,
                    // DbName survey gives <folder>\9SampleDB\survey.db.
                    string sqliteFile = Path.Combine(folder, "9SampleDB", $"{prj.DbName}.db");
                    // DbHelper.DbInfo is set before the copy, so later DbHelper calls in the
                    // process use this project's database.
                    DbHelper.DbInfo = new DbConnectInfo
                    {
                        DbPath = sqliteFile,
                        DbType = PWMIS.Common.DBMSType.SQLite
                    };

                    if (!File.Exists(sqliteFile))
                    {
                        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs",
                                "GeoChemMaster.db"),
                            sqliteFile);
                    }
                    else
                    {
                        // A file under 1024 bytes is deleted and replaced with a fresh template
                        // copy; larger existing files are kept as they are.
                        if (new FileInfo(sqliteFile).Length < 1024)
                        {
                            File.Delete(sqliteFile);
                            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs",
                                    "GeoChemMaster.db"),
                                sqliteFile);
                        }
                    }

                    // Sets the private static currentSqlitePath field of
                    // DefaultSqliteDbSourceExtension by reflection, so the name given here must
                    // match that field.
                    typeof(DefaultSqliteDbSourceExtension)
                        .GetField("currentSqlitePath",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        .SetValue(null, DbHelper.DbInfo.DbPath);

                    // The connection info is serialized to JSON, passed through
                    // SecurityHelper.SEncryptString and written over Configs/DBConnectInfo.txt in
                    // the application directory.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(DbHelper.DbInfo);
                    string encode = SecurityHelper.SEncryptString(json);
                    File.WriteAllText(jsonInfoPath, encode);

                    DefaultSqliteDbSourceExtension.AddSqliteConfigInDataSourcePage(sqliteFile);
                }
            }
            catch (IOException)
            {
            }

            return folder;
        }

        /// <summary>
        /// isIndependence only selects the ProjectInfo column set; the GroupInfo table and the
        /// output path are the same in both modes.
        /// </summary>
        public async Task<string> BuildProjectInfoFileAsync(bool isIndependence)
        {
            DataTable dtOutputProjectData = new DataTable();
            if (!isIndependence)
            {
                var outputProjectData = Uility.CreateDataTable("Project Name", "Quadrangle No",
                    "Working Area", "Implementation unit", "Sampling approach", "Main sample type",
                    "auxiliary sampling type");
                // Adds one row per stored project, with Method passed through LangConvertert
                // before it becomes text.
                GetAll().Select(p => new { p.Itemname, p.Quadrangle_id, p.Workarea_name, p.Company, Method = new Converters.LangConvertert().Convert(p.Method, typeof(string), null, null).ToString(), p.Mainsample_medium, p.Auxiliary_sampling_medium })
                    .ForEach(p =>
                {
                    outputProjectData.Rows.Add(p.Itemname, p.Quadrangle_id, p.Workarea_name, p.Company, p.Method,
                        p.Mainsample_medium, p.Auxiliary_sampling_medium);
                });

                outputProjectData.TableName = "ProjectInfo";
                // The empty table created above is disposed and replaced, so dtOutputProjectData
                // always ends as the filled ProjectInfo table.
                dtOutputProjectData.Dispose();
                dtOutputProjectData = outputProjectData;
            }
            else
            {
                var outputProjectData = Uility.CreateDataTable("Project name", "Institute",
                    "Sample method", "Main sample type",
                    "Auxiliary sample type");
                GetAll().Select(p => new { p.Itemname, p.Company, Method = new Converters.LangConvertert().Convert(p.Method, typeof(string), null, null).ToString(), p.Mainsample_medium, p.Auxiliary_sampling_medium })
                    .ForEach(p =>
                {
                    // In this mode the project-name column holds a fixed literal instead of
                    // Itemname, and quadrangle and working area are left out.
                    outputProjectData.Rows.Add("GSAS", p.Company, p.Method,
                        p.Mainsample_medium, p.Auxiliary_sampling_medium);
                });

                outputProjectData.TableName = "ProjectInfo";
                dtOutputProjectData.Dispose();
                dtOutputProjectData = outputProjectData;
            }
            var checkGroups = AppHost.Current.PluginProvider.Get<IService<CheckGroup>>().GetAll();
            var outputUserData = Uility.CreateDataTable("UserName", "Phone NO", "simpling group",
                "Inpection group", "role");
            AppHost.Current.PluginProvider.Get<IUserManagement>().GetAll().ForEach(p1 =>
            {
                // Team holds ';'-separated tokens, where 0 marks the quality team; a null Team
                // leaves teams null and both derived columns empty.
                var teams = p1.Team?.Split(';');
                // The quality column is -1 when a check group has this user's name and phone, else
                // 0 when the first token is 0, else empty; for example, Team 0;3 gives 0.
                var quality = checkGroups.FirstOrDefault(c => c.Name == p1.UserName && c.Phone == p1.PhoneNumber) != null ? "-1" : teams?.FirstOrDefault() == "0" ? "0" : "";

                // The sampling group is the last token unless that token is 0: Team 0;3 gives 3,
                // Team 0 gives empty, Team 2 gives 2.
                outputUserData.Rows.Add(p1.UserName,
                    p1.PhoneNumber, teams?.LastOrDefault() == "0" ? "" : teams?.LastOrDefault(),
                    quality,
                    p1.UserRole);
            });

            // Every check group is also added as its own row with -1 in the inspection column, so
            // a user who matches a check group appears in both forms.
            checkGroups.ForEach(p1 =>
            {
                outputUserData.Rows.Add(p1.Name, p1.Phone, string.Empty,
                    "-1", string.Empty);
            });
            outputUserData.TableName = "GroupInfo";
            // The workbook goes under the last project's folder; with no project the path becomes
            // \4Tasks\ProjectInfo.xls.
            string folder = GetAll().LastOrDefault()?.Folder ?? string.Empty;
            var excelFile = folder + "\\4Tasks\\ProjectInfo.xls";
            await Uility.ExportExcelAsync(AppHost.Current.PluginProvider.Get<IDocumentBuilder<IEnumerable<DataTable>>>(), excelFile,
                new[] { dtOutputProjectData, outputUserData });
            return excelFile;
        }
    }
}
