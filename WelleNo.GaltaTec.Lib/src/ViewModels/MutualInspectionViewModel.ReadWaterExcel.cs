/*
 * Reads a spreadsheet file through the plugin document builder and stores the resulting tables. It
 * sets a primary key on the first table, then converts that table's rows into typed card models.
 * The model type comes from the duplicate-sample flag or, if that is off, from the current card
 * type. The rows and the last table go through ReadModel, and the result is stored in the matching
 * list property. A null or missing file clears the lists instead.
 */
using DevExpress.Mvvm;
using WelleNo.Business;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static System.Collections.Specialized.BitVector32;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {

        #region 任务 构造 
        public async void ExcelWaterReadExcelAsync(string file)
        {
            // A null path or a path to a file that doesn't exist skips reading and goes straight
            // to clearing every list.
            if (file != null && File.Exists(file))
            {
                // The builder is resolved from the application's plugin provider, then
                // SetTemplate, Build and ReadAsync are chained to produce a read-only list of
                // tables.
                IReadOnlyList<DataTable> dataTables = await IPluginProviderExtension.Get<IDocumentBuilder<DataTable>>(AppHost.Current.PluginProvider)
                    .SetTemplate(file).Build().ReadAsync();

                // The raw tables are stored before any parsing, so they are kept even if a key
                // step below returns early.
                ExcceldataTable = dataTables;

                // LastOrDefault gives the last table, which is the same as the first when only one
                // table was read.
                DataTable rowDataor = ExcceldataTable.LastOrDefault();
                if (DuplicateSampleIndependenceCheck)
                {
                    try
                    {
                        // Setting a primary key throws if that column holds duplicate values or
                        // the index is out of range. The error message is then shown and the
                        // method returns, leaving the typed lists unchanged.
                        ExcceldataTable[0].PrimaryKey = new[] { ExcceldataTable[0].Columns[10] };
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                        return;
                    }

                    // Declared dynamic so one variable can be passed by ref to ReadModel whatever
                    // model type it holds.
                    dynamic rows = ExcceldataTable[0].ToList<CardRegionGeoWaSedNew>();

                    // Because rows is passed by ref, ReadModel may replace it, and what is stored
                    // is whatever rows holds afterwards.
                    ReadModel(ref rows, rowDataor);
                    In_CardRegionGeoWaSed_ExcceldataList = rows;
                }
                else
                {
                    try
                    {
                        // Same duplicate check, keyed on the column at SAMPLE_ID_EXECL_INDEX.
                        ExcceldataTable[0].PrimaryKey = new[] { ExcceldataTable[0].Columns[SAMPLE_ID_EXECL_INDEX] };
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                        return;
                    }
                    dynamic rows = null;
                    // A card type not listed here leaves rows null and stores nothing.
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            rows = ExcceldataTable[0].ToList<CardRegionGeoWaSed>();
                            ReadModel(ref rows, rowDataor);
                            CardRegionGeoWaSed_ExcceldataList = rows;
                            break;
                        case CardType.cardGeochesoilmeas:
                            rows = ExcceldataTable[0].ToList<CardGeochesoilmeas>();
                            ReadModel(ref rows, rowDataor);
                            CardGeochesoilmeas_ExcceldataList = rows;
                            break;
                        case CardType.cardGeocherockmeas:
                            rows = ExcceldataTable[0].ToList<CardGeocherockmeas>();
                            ReadModel(ref rows, rowDataor);
                            CardGeocherockmeas_ExcceldataList = rows;
                            break;
                        case CardType.cardGeocheHMCmeas:
                            rows = ExcceldataTable[0].ToList<CardGeocheHMCmeas>();
                            ReadModel(ref rows, rowDataor);
                            CardGeocheHMCmeas_ExcceldataList = rows;
                            break;
                    }
                }
            }
            else
            {
                CardRegionGeoWaSed_ExcceldataList = null;
                CardGeochesoilmeas_ExcceldataList = null;
                CardGeocherockmeas_ExcceldataList = null;
                CardGeocheHMCmeas_ExcceldataList = null;

                In_CardRegionGeoWaSed_ExcceldataList = null;
                // This list is emptied in place rather than set to null.
                CardModel_ExcceldataList.Clear();
            }
        }
        #endregion

    }
}
