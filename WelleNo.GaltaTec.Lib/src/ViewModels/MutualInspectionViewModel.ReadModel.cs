/*
 * Builds CardModel entries in CardModel_ExcceldataList from a dynamic list of sample records,
 * using projection settings read from the first row of a coordinate-info table. Which record
 * properties are read depends on duplicateSampleIndependenceCheck. When the coordinate-kind text
 * marks kilometre-grid or "Meters" values, each coordinate pair is converted to geographic values
 * and written back onto the source record before the model is built.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Controls;

using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Ookii.Dialogs.Wpf;
using PWMIS.Core;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;

using System.Data;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
         private void ReadModel(ref dynamic lists, DataTable coorInfo)
        {
            // Only row 0 is read, so an empty table throws here. Columns used: 4 is the coordinate
            // kind, 1 is passed on as dhm, 3 is the project ID and 2 is the hemisphere flag.
            string ChongZhi = coorInfo.Rows[0][4].ToString();
            string dhm = coorInfo.Rows[0][1].ToString();
           
            // A blank column 3 gives 0; any other non-numeric text makes Convert.ToInt32 throw.
            int projectID = Convert.ToInt32(string.IsNullOrWhiteSpace(coorInfo.Rows[0][3].ToString()) ? 0 : coorInfo.Rows[0][3]);
            // True only when the column text is exactly "3".
            bool Hemisphere = coorInfo.Rows[0][2].ToString() == "3";
           
            // Cleared first so the list holds only this call's records.
            CardModel_ExcceldataList.Clear();
            foreach (var item2 in lists)
            {
                CardModel model;

                // True means records carry Longitude/Latitude/Sample_No-style properties; false
                // means Abscissa/Ordinate/Sample_id-style ones.
                if (duplicateSampleIndependenceCheck)
                {
                    // The dynamic casts fail at run time if a record lacks the property or its
                    // value can't be cast to double.
                    double Longitude = (double)item2.Longitude;//经度
                    double Latitude = (double)item2.Latitude;//维度

                    if (ChongZhi.Contains("公里网")|| ChongZhi.Contains("Meters"))
                    {
                        // Both values are updated through ref, and the model below reads them back
                        // from item2, so it holds converted coordinates.
                        CoorCalculate.ConvertProjetToGeo(ref Longitude, ref  Latitude, dhm,projectID, Hemisphere);
                        item2.Longitude = Longitude;
                        item2.Latitude = Latitude;
                    }
                    model = new CardModel()
                    {
                        Sample_id = item2.Sample_No,
                        Quadrangle_name = item2.Name_250K,
                        Quadrangle_id = item2.Code_250K,
                        Abscissa = (double)item2.Longitude,
                        Ordinate = (double)item2.Latitude,
                        Elevation = (double)item2.Elevation,
                        Sampler = item2.Sampler,
                        Workarea_name = item2.Project_Name,
                        ChangeStats = item2.Change,
                        OrigId =item2.Normal_No
                    };
                    CardModel_ExcceldataList.Add(model);
                }
                else
                {
                    double Longitude = (double)item2.Abscissa;//经度
                    double Latitude = (double)item2.Ordinate;//维度

                    if (ChongZhi.Contains("公里网") || ChongZhi.Contains("Meters"))
                    {
                        // Same conversion as above, stored back on the source record.
                        CoorCalculate.ConvertProjetToGeo(ref Longitude, ref  Latitude, dhm, projectID, Hemisphere);

                        item2.Abscissa = Longitude;
                        item2.Ordinate = Latitude;
                    }
                    model = new CardModel()
                    {
                        Sample_id = item2.Sample_id,
                        Quadrangle_name = item2.Quadrangle_name,
                        Quadrangle_id = item2.Quadrangle_id,
                        Abscissa = (double)item2.Abscissa,
                        Ordinate = (double)item2.Ordinate,
                        Elevation = (double)item2.Elevation,
                        Sampler = item2.Sampler,
                        Workarea_name = item2.Workarea_name,
                        ChangeStats = item2.Change_information,
                        OrigId = item2.Orig_id
                    };
                    CardModel_ExcceldataList.Add(model);

                }
            }

        }

    }
}
