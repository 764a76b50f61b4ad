/*
 * Turns imported card rows into deployment-sample records and writes their sampling status back
 * onto a map feature layer. AddSample finds a sample in one of the in-memory imported lists,
 * chosen by the duplicate-sample check flag or else by NowCardType, and stores a DeploymentSample
 * marked with Storage_status 1. ChangeLayerStatus later takes every record still marked 1, copies
 * its status into the matching feature's "status" field inside an edit session, and resets the
 * mark to 0. OnSelectedLayerNameChanged sets targetLayer, which ChangeLayerStatus reads, so a
 * layer must be resolved before it runs.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Carto;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using WelleNo.GaltaTec.Lib.Utility;
using ESRI.ArcGIS.Controls;
using System.Windows;
using WelleNo.GaltaTec.Lib.DbModels;
using System.Runtime.InteropServices;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.Controls;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        /// <summary>
        /// 根据样品编号添加布样样品
        /// </summary>
        /// <param name="sampleId"></param>
        /// <param name="status"></param>
        void AddSample(string sampleId, string status)
        {
            // With the flag set, the lookup uses In_CardRegionGeoWaSed_ExcceldataList matched on
            // Sample_No; otherwise it uses the list for the current card type matched on
            // Sample_id.
            if (duplicateSampleIndependenceCheck)
            {

                // FirstOrDefault keeps only the first match, and an unknown sampleId yields null,
                // so nothing is added.
                var CardRegionGeoWaSed_ExcceldataListresulte = In_CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_No.Equals(sampleId)).FirstOrDefault();
                if (CardRegionGeoWaSed_ExcceldataListresulte != null)
                {

                    // A sample_team of 0 counts as no group. FillCardGroupInfo runs before the
                    // copy below, so whatever it sets on the card is what the record receives.
                    if (CardRegionGeoWaSed_ExcceldataListresulte.sample_team == 0)
                    {
                        FillCardGroupInfo(CardRegionGeoWaSed_ExcceldataListresulte);
                    }

                    // Storage_status 1 marks the record as pending, and ChangeLayerStatus selects
                    // on exactly that value; storage_id starts empty and receive_status starts at
                    // 0.
                    DeploymentSample DeploymentSampleData = new DeploymentSample();
                    DeploymentSampleData.Sample_id = CardRegionGeoWaSed_ExcceldataListresulte.Sample_No;
                    DeploymentSampleData.orig_id = CardRegionGeoWaSed_ExcceldataListresulte.Normal_No;
                    DeploymentSampleData.WorkareaName = CardRegionGeoWaSed_ExcceldataListresulte.Project_Name;
                    DeploymentSampleData.Abscissa = CardRegionGeoWaSed_ExcceldataListresulte.Longitude;
                    DeploymentSampleData.Ordinate = CardRegionGeoWaSed_ExcceldataListresulte.Latitude;
                    DeploymentSampleData.Sample_team = CardRegionGeoWaSed_ExcceldataListresulte.sample_team;
                    DeploymentSampleData.Sampling_status = status;
                    DeploymentSampleData.Quadrangle_id = CardRegionGeoWaSed_ExcceldataListresulte.Code_250K;
                    DeploymentSampleData.Frame_name = CardRegionGeoWaSed_ExcceldataListresulte.Name_250K;
                    DeploymentSampleData.map5_code = CardRegionGeoWaSed_ExcceldataListresulte.Code_50K;
                    DeploymentSampleData.storage_id = "";
                    DeploymentSampleData.receive_status = 0;
                    DeploymentSampleData.Storage_status = 1;
                    DeploymentSample.Add(DeploymentSampleData);
                }
            }
            else
            {
                // The variable is dynamic because the four lists hold different card types that
                // share member names. Members resolve at runtime, so a type lacking one throws
                // when it is read.
                dynamic querycard = null;
                switch (NowCardType)
                {
                    case CardType.cardRegionGeoWaSed:

                        querycard = CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_id.Equals(sampleId)).FirstOrDefault();
                        break;
                    case CardType.cardGeochesoilmeas:
                        querycard = CardGeochesoilmeas_ExcceldataList.Where(p => p.Sample_id.Equals(sampleId)).FirstOrDefault();
                        break;
                    case CardType.cardGeocherockmeas:
                        querycard = CardGeocherockmeas_ExcceldataList.Where(p => p.Sample_id.Equals(sampleId)).FirstOrDefault();
                        break;
                    case CardType.cardGeocheHMCmeas:
                        querycard = CardGeocheHMCmeas_ExcceldataList.Where(p => p.Sample_id.Equals(sampleId)).FirstOrDefault();
                        break;
                    // Any other card type leaves querycard null, so no record is added.
                    default:
                        break;
                }
                if (querycard != null)
                {

                    if (querycard.sample_team == 0)
                    {

                        FillCardGroupInfo(querycard);
                    }

                    // Same mapping as the branch above, except that map5_code is not set here.
                    DeploymentSample DeploymentSampleData = new DeploymentSample();
                    DeploymentSampleData.Sample_id = querycard.Sample_id;
                    DeploymentSampleData.orig_id = querycard.Orig_id;
                    DeploymentSampleData.WorkareaName = querycard.Workarea_name;
                    DeploymentSampleData.Abscissa = querycard.Abscissa;
                    DeploymentSampleData.Ordinate = querycard.Ordinate;
                    DeploymentSampleData.Sample_team = querycard.sample_team;
                    DeploymentSampleData.Sampling_status = status;
                    DeploymentSampleData.Quadrangle_id = querycard.Quadrangle_id;
                    DeploymentSampleData.Frame_name = querycard.Quadrangle_name;
                    DeploymentSampleData.storage_id = "";
                    DeploymentSampleData.receive_status = 0;
                    DeploymentSampleData.Storage_status = 1;
                    DeploymentSample.Add(DeploymentSampleData);

                }

            }

        }
        private void ChangeLayerStatus()
        {
            // A layer with no "status" field is left as it is, and no edit session is opened.
            int statusIndex = targetLayer.FeatureClass.Fields.FindField("status");
            if (statusIndex == -1)
            {
                return;
            }

            IEngineEditor engineEditor = new EngineEditorClass();
            // Features are stored inside this edit session, which StopEditing(true) at the end
            // saves.
            Utility.Uility.StartEdit(targetLayer, engineEditor, mapControl.Map);
            var idIndex = targetLayer.FeatureClass.Fields.FindField(SampleIdField);
            var deploySampleList = DeploymentSample.Get(p => p.Storage_status == 1);
            // If SampleIdField is not on the layer, the session still opens and closes with no
            // changes.
            if (deploySampleList != null && deploySampleList.Count > 0 && idIndex != -1)
            {
                foreach (DeploymentSample item in deploySampleList)
                {
                    IQueryFilter queryFilter = new QueryFilterClass();
                    // Single quotes are doubled so the id stays a valid SQL literal, e.g. A'1
                    // becomes 'A''1'.
                    queryFilter.WhereClause = $"{SampleIdField} ='{item.Sample_id?.Replace("'", "''")}'";
                    IFeatureCursor searchCursor = targetLayer.Search(queryFilter, false);
                    // Only the first feature the cursor returns is updated, even if several share
                    // the id.
                    IFeature findFeature = searchCursor.NextFeature();
                    if (findFeature != null)
                    {
                        findFeature.Value[statusIndex] = item.Sampling_status;
                        findFeature.Store();
                    }

                    // The pending mark is cleared even when no feature matched, so that record is
                    // not tried again.
                    item.Storage_status = 0;
                    DeploymentSample.Update(item);
                    // Each cursor is released every pass so COM cursors do not pile up across the
                    // loop.
                    Marshal.ReleaseComObject(searchCursor);
                }
            }


            engineEditor.StopEditing(true);
        }

        private void OnDuplicateSampleIndependenceCheckChanged()
        {
            RaisePropertiesChanged(nameof(DuplicateSampleIndependenceCheck));
        }

        private void OnSelectedLayerNameChanged()
        {
            RaisePropertiesChanged(nameof(SelectedLayerName));
            // When no name is selected, the layer named 工作布置点 is used. The as cast leaves
            // targetLayer null when the result is not a feature layer.
            targetLayer = GetLayerByName(mapControl, SelectedLayerName ?? "工作布置点") as IFeatureLayer;
        }
    }
}
