/*
 * Projects vector, raster and personal-geodatabase data between coordinate systems by running
 * ArcGIS geoprocessing tools. Each public Excute method first turns its inputs into tool-ready
 * values (dataset objects into path strings, a coordinate system name into a temporary .prj file).
 * It can then register a custom geographic transformation built from four or seven numeric
 * parameters, and finally runs Project, BatchProject or ProjectRaster. CheckGpResult parses the
 * tool messages, appends one success or failure line per dataset to a log file in the temp folder,
 * and keeps the raw text for GetMessage. The constructor empties that log, so it holds only
 * results written after the helper was created.
 */
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Carto;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Utility.Common;
using System.IO;
using WelleNo.Arcgis.Controls.Model;
using ESRI.ArcGIS.Geoprocessor;

namespace WelleNo.Arcgis.Controls.Model
{
    public class CoordinateTransformHelper
    {
        /// <summary>
        /// Raw geoprocessor text from the most recent CheckGpResult call; null until a tool has
        /// run, and replaced by every run, including each sub-run started by ExcuteMdbProject.
        /// </summary>
        private string _mGpMessages;

        /// <summary>
        /// Deleting the result log here means a new helper starts with an empty log;
        /// AddResultMessage recreates the file on its first write.
        /// </summary>
        public CoordinateTransformHelper()
        {
            string strMsgFile = Path.GetTempPath() + "ValvoTra_GPMessage.txt";
            if (File.Exists(strMsgFile))
            {
                File.Delete(strMsgFile);
            }

        }

        /// <summary>
        /// 生成投影转换方法字符串
        /// </summary>
        /// <param name="transType"></param>
        /// <param name="transPara"></param>
        /// <returns></returns>
        public string GetTransformationParam(PrjTransType transType, string transPara)
        {

            // Splits the comma-separated list and splices each value, unchanged as text, into a
            // GEOGTRAN well-known-text string. For SevenPara and "1,2,3,4,5,6,7" the result is
            // GEOGTRAN[METHOD['Coordinate_Frame'],PARAMETER['X_Axis_Translation',1],...,PARAMETER['Scale_Difference',7]].
            // A value count that does not match the type, or any type other than these two, yields
            // an empty string.
            string[] paraArray = transPara.Split(',');
            string strTransformation = "";

            //1. COORDINATE_FRAME
            //The transformation parameters are those required to execute a Similarity transformation (which may include a scale factor) that 
            //transforms positions expressed in coordinates based upon one framework to equivalent positions expressed in coordinates based upon another framework.

            string strGeographTranHead = "GEOGTRAN[METHOD['";
            // The odd-numbered fragments close an element and the even-numbered ones open the next
            // PARAMETER; the last fragment closes both the scale parameter and the GEOGTRAN.
            string strGetTranPara1 = @"'],";
            string strGetTranPara2 = "PARAMETER['X_Axis_Translation',";
            string strGetTranPara3 = @"],";
            string strGetTranPara4 = "PARAMETER['Y_Axis_Translation',";
            string strGetTranPara5 = @"],";
            string strGetTranPara6 = "PARAMETER['Z_Axis_Translation',";
            string strGetTranPara7 = @"],";
            string strGetTranPara8 = "PARAMETER['X_Axis_Rotation',";
            string strGetTranPara9 = @"],";
            string strGetTranPara10 = "PARAMETER['Y_Axis_Rotation',";
            string strGetTranPara11 = @"],";
            string strGetTranPara12 = "PARAMETER['Z_Axis_Rotation',";
            string strGetTranPara13 = @"],";
            string strGetTranPara14 = "PARAMETER['Scale_Difference',";
            string strGetTranPara15 = @"]]";

            //转换方法
            switch (transType)
            {
                case PrjTransType.SevenPara:
                    {
                        // Exactly seven values are required, in the order X, Y, Z translation,
                        // then X, Y, Z rotation, then scale difference; any other count returns an
                        // empty string rather than a partial definition.
                        if (paraArray.GetLength(0) != 7)
                        {
                            return "";
                        }

                        strTransformation = strGeographTranHead + "Coordinate_Frame" + strGetTranPara1 + strGetTranPara2 + paraArray[0] + strGetTranPara3 + strGetTranPara4 + paraArray[1] + strGetTranPara5 + strGetTranPara6 + paraArray[2] + strGetTranPara7 + strGetTranPara8 + paraArray[3] + strGetTranPara9 + strGetTranPara10 + paraArray[4] + strGetTranPara11 + strGetTranPara12 + paraArray[5] + strGetTranPara13 + strGetTranPara14 + paraArray[6] + strGetTranPara15;
                        break;
                    }
                case PrjTransType.FourPara:
                    {
                        if (paraArray.GetLength(0) != 4)
                        {
                            return "";
                        }

                        // The four values fill X translation, Y translation, Z rotation and scale
                        // difference, in that order, and the other three parameters are written as
                        // 0. For "10,20,0.5,1.2" the Z rotation is 0.5 and the scale difference is
                        // 1.2.
                        strTransformation = strGeographTranHead + "Coordinate_Frame" + strGetTranPara1 + strGetTranPara2 + paraArray[0] + strGetTranPara3 + strGetTranPara4 + paraArray[1] + strGetTranPara5 + strGetTranPara6 + "0" + strGetTranPara7 + strGetTranPara8 + "0" + strGetTranPara9 + strGetTranPara10 + "0" + strGetTranPara11 + strGetTranPara12 + paraArray[2] + strGetTranPara13 + strGetTranPara14 + paraArray[3] + strGetTranPara15;
                        break;
                    }

            }
            return strTransformation;
        }

        /// <summary>
        /// Gp处理结果
        /// </summary>
        /// <returns></returns>
        private bool CheckGpResult(ESRI.ArcGIS.Geoprocessor.Geoprocessor gp)
        {
            // Every message is joined without separators before parsing, and this must happen
            // before ClearMessages at the end of the method, which discards them.
            string messages = "";
            for (int i = 0; i < gp.MessageCount; i++)
            {
                messages += gp.GetMessage(i);
            }

            //失败段落投影失败的要素类



            Regex aRegex1 = new Regex("Failed to project (\\S*)\\ Failed to execute.\\s");
            // Each failure match is cut down to the dataset name: the first 17 characters of the
            // "Failed to project" phrase are dropped, and everything from "Failed to execute"
            // onward is removed.
            foreach (Match aMatch in aRegex1.Matches(messages))
            {
                string strVal = aMatch.Value;
                strVal = strVal.Remove(0, 17);
                strVal = strVal.Substring(0, strVal.IndexOf("Failed to execute"));
                AddResultMessage(strVal, false, "");
            }


            //投影成功的要素类
            Regex aRegex2 = new Regex("Projected (\\S*) to (\\S*) successfully");
            foreach (Match aMatch in aRegex2.Matches(messages))
            {
                string strVal = aMatch.Value;
                // The 10-character "Projected " prefix is skipped and the text up to " to " is
                // kept. For "Projected a.shp to b.shp successfully", IndexOf(" to ") is 15, so
                // Substring(10, 5) yields "a.shp".
                strVal = strVal.Substring(10, strVal.IndexOf(" to ") - 10);
                AddResultMessage(strVal, true, "");
            }


            //失败栅格投影
            if (messages.Contains("Failed to execute (ProjectRaster)."))
            {
                Regex aRegex3 = new Regex(@"Executing: ProjectRaster (\S*)\ ");
                foreach (Match aMatch in aRegex3.Matches(messages))
                {
                    string strVal = aMatch.Value;
                    strVal = strVal.Remove(0, 25);
                    AddResultMessage(strVal, false, "");
                }

            }
            else if (messages.Contains("Executed (ProjectRaster) successfully."))
            {
                Regex aRegex3 = new Regex(@"Executing: ProjectRaster (\S*)\ ");
                foreach (Match aMatch in aRegex3.Matches(messages))
                {
                    string strVal = aMatch.Value;
                    strVal = strVal.Remove(0, 25);
                    AddResultMessage(strVal, true, "");
                }
            }


            // The text is stored for GetMessage before it is cleared from the geoprocessor. The
            // return value is true whenever "successfully" appears anywhere, so a batch in which
            // some datasets failed still returns true; the per-dataset outcome is found only in
            // the log file.
            _mGpMessages = messages;
            gp.ClearMessages();
            if (messages.Contains("successfully"))
                return true;
            return false;
        }

        /// <summary>
        /// 创建地理变化文件
        /// </summary>
        /// <param name="inCoorSystem"></param>
        /// <param name="outCoorSystem"></param>
        /// <param name="transformation"></param>
        /// <returns></returns>
        private bool CreateTransformation(string inCoorSystem, string outCoorSystem, string transformation, string transformationName)
        {
            try
            {
                // Registers the transformation under transformationName so that the projection
                // tools can refer to it by name, and OverwriteOutput lets an existing name be
                // replaced. The method returns false only when Execute throws, after writing a
                // time-stamped message to the trace listeners.
                Geoprocessor geoprocessor = new Geoprocessor();
                geoprocessor.OverwriteOutput = true;
                
                CreateCustomGeoTransformation pCreateCusGeoT = new CreateCustomGeoTransformation();
                pCreateCusGeoT.geot_name = transformationName;
                pCreateCusGeoT.in_coor_system = inCoorSystem;
                pCreateCusGeoT.out_coor_system = outCoorSystem;
                pCreateCusGeoT.custom_geot = transformation;
                geoprocessor.Execute(pCreateCusGeoT, null);
                return true;
            }
            catch (Exception e)
            {

                Trace.WriteLine((DateTime.Now).ToString() + e.Message);
                return false;
            }

           

        }

        /// <summary>
        /// 创建fgdb数据库
        /// </summary>
        /// <param name="strGDBPath">数据库保存路径</param>
        /// <returns></returns>
        private bool CreateNewGDB(string strGDBPath)
        {
            Geoprocessor geoprocessor = new Geoprocessor();
            // The path is split at its last backslash: "C:\data\out.gdb" gives folder "C:\data"
            // and name "out.gdb". A path without a backslash makes Substring throw. Otherwise the
            // method returns true whenever Execute does not throw.
            CreateFileGDB pNewFGDB = new CreateFileGDB();
            //文件gdb所在的路径（不用输入文件名）
            pNewFGDB.out_folder_path = strGDBPath.Substring(0, strGDBPath.LastIndexOf(@"\"));
            //文件gdb名
            pNewFGDB.out_name = strGDBPath.Substring(strGDBPath.LastIndexOf(@"\") + 1);
            //覆盖原有文件  
            geoprocessor.OverwriteOutput = true;
            geoprocessor.Execute(pNewFGDB, null);
            return true;
        }

        /// <summary>
        /// 创建mdb数据库
        /// </summary>
        /// <param name="strMdbPath">数据库保存路径</param>
        /// <returns></returns>
        private bool CreateNewMdb(string strMdbPath)
        {
            Geoprocessor geoprocessor = new Geoprocessor();
            // The path is split as in CreateNewGDB, but the name drops its extension:
            // "C:\data\out.mdb" gives folder "C:\data" and name "out".
            CreatePersonalGDB pNewMdb = new CreatePersonalGDB();
            //文件gdb所在的路径（不用输入文件名）
            pNewMdb.out_folder_path = strMdbPath.Substring(0, strMdbPath.LastIndexOf(@"\"));
            //文件gdb名
            pNewMdb.out_name = Path.GetFileNameWithoutExtension(strMdbPath);
            //覆盖原有文件  
            geoprocessor.OverwriteOutput = true;
            geoprocessor.Execute(pNewMdb, null);
            return true;
        }

        private void AddResultMessage(string strDataSource, bool bResult, string strRemark)
        {
            // Writes one CRLF-terminated line per dataset, in the form name$成功$remark or
            // name$失败$remark, and every caller here passes an empty remark. The file is opened and
            // closed on each call, so lines from successive tool runs accumulate until a new
            // helper deletes the file.
            string tempfile = Path.GetTempPath() + "ValvoTra_GPMessage.txt";
            if (!File.Exists(tempfile))
            {
                File.Create(tempfile).Close();
            }
            StreamWriter writer = File.AppendText(tempfile);
            if (bResult)
            {
                writer.Write(strDataSource + "$成功$" + strRemark + "\r\n");
            }
            else
            {
                writer.Write(strDataSource + "$失败$" + strRemark + "\r\n");
            }
            writer.Close();

        }

        public string GetMessage()
        {
            // Returns only the last tool run's text; after ExcuteMdbProject this is the last batch
            // or raster run it started.
            return _mGpMessages;
        }

        /// <summary>
        /// 矢量投影
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="inSpatialReference"></param>
        /// <param name="outSpatialReference"></param>
        /// <param name="outPath"></param>
        /// <param name="transType"></param>
        /// <param name="transPara"></param>
        /// <returns></returns>
        public bool ExcuteVectorProject(object dataSource, object inSpatialReference, object outSpatialReference, string outPath, PrjTransType transType, string transPara)
        {
            // Both inputs are normalised first: a dataset object becomes a path string, and a
            // coordinate system name becomes a temporary .prj path that is then given to both
            // CreateTransformation and the Project tool.
            dataSource = CheckDataSource(dataSource);

            outSpatialReference = CheckOutSpatialReference(outSpatialReference);

            string strTransformationName = "";
            if (transType != PrjTransType.None)
            {
                string strTransformation = GetTransformationParam(transType, transPara);
                // The name is a fixed prefix plus a timestamp that ends in seconds, so calls made
                // within the same second produce one name, and OverwriteOutput in
                // CreateTransformation replaces the earlier definition.
                strTransformationName = "ValvoTra_tran" + (DateTime.Now).ToString("yymmddhhmmss");
                // The references are passed with "as string", so a non-string value arrives as
                // null. If the transformation cannot be created, no projection is attempted.
                bool bCreateCus = CreateTransformation(inSpatialReference as string, outSpatialReference as string, strTransformation, strTransformationName);
                if (!bCreateCus)
                {
                    return false;
                }
            }

            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;

           
            ESRI.ArcGIS.DataManagementTools.Project pPrj = new ESRI.ArcGIS.DataManagementTools.Project();
            pPrj.out_coor_system = outSpatialReference;
            // transform_method is set only when a custom transformation was registered; with
            // PrjTransType.None the tool gets no transformation from this method.
            if (strTransformationName != "")
            {
                pPrj.transform_method = strTransformationName;
            }
            pPrj.in_coor_system = inSpatialReference;
            pPrj.in_dataset = dataSource;
            pPrj.out_dataset = outPath;


            gp.Execute(pPrj, null);


            // The boolean comes from the message text rather than from Execute, and the same call
            // writes the per-dataset log lines.
            return CheckGpResult(gp);

        }

        public bool ExcuteVectorBatchProject(object dataSource, object inSpatialReference, object outSpatialReference, string outPath, PrjTransType transType, string transPara)
        {
            dataSource = CheckDataSource(dataSource);

            outSpatialReference = CheckOutSpatialReference(outSpatialReference);
            string strTransformationName = "";
            if (transType != PrjTransType.None)
            {
                string strTransformation = GetTransformationParam(transType, transPara);
                strTransformationName = "ValvoTra_tran" + (DateTime.Now).ToString("yymmddhhmmss");
                // With a transformation, dataSource must be a string after CheckDataSource because
                // it is split on ';'. A dataset, an enumeration or a semicolon list all qualify,
                // but another object type leaves src null and Split throws.
                var src = dataSource as string;
                var srcs = src.Split(';');
                //以第一个数据源作为输入参照坐标系
                bool bCreateCus = CreateTransformation(srcs[0], outSpatialReference as string, strTransformation, strTransformationName);
                if (!bCreateCus)
                {
                    return false;
                }
            }

            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            BatchProject pPrj = new BatchProject();
            pPrj.Output_Coordinate_System = outSpatialReference;
            if (strTransformationName != "")
            {
                pPrj.Transformation = strTransformationName;
            }
            pPrj.Input_Feature_Class_or_Dataset = dataSource;
            pPrj.Derived_Output = outPath;
            // Both the output workspace and the derived output are outPath, so every dataset in
            // the batch is written into that one workspace.
            pPrj.Output_Workspace = outPath;
            gp.Execute(pPrj, null);

            return CheckGpResult(gp);

        }

        /// <summary>
        /// 栅格投影
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="inSpatialReference"></param>
        /// <param name="outSpatialReference"></param>
        /// <param name="outPath"></param>
        /// <param name="transType"></param>
        /// <param name="transPara"></param>
        /// <returns></returns>
        public bool ExcuteRasterProject(object dataSource, object inSpatialReference, object outSpatialReference, string outPath, PrjTransType transType, string transPara)
        {
            dataSource = CheckDataSource(dataSource);

            outSpatialReference = CheckOutSpatialReference(outSpatialReference);

            string strTransformationName = "";
            if (transType != PrjTransType.None)
            {
                string strTransformation = GetTransformationParam(transType, transPara);
                strTransformationName = "ValvoTra_tran" + (DateTime.Now).ToString("yymmddhhmmss");
                if (!CreateTransformation(inSpatialReference as string, outSpatialReference as string, strTransformation, strTransformationName))
                {
                    return false;
                }
            }
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            ESRI.ArcGIS.DataManagementTools.ProjectRaster pPrj = new ESRI.ArcGIS.DataManagementTools.ProjectRaster();
            pPrj.in_raster = dataSource;
            pPrj.in_coor_system = inSpatialReference;
            pPrj.out_raster = outPath;
            pPrj.out_coor_system = outSpatialReference;
            if (strTransformationName != "")
            {
                // ProjectRaster takes its transformation through geographic_transform, and it is
                // set only when a custom one was registered above.
                pPrj.geographic_transform = strTransformationName;
            }
            gp.Execute(pPrj, null);

            // Success is judged from the messages, as for the vector tools.
            return CheckGpResult(gp);
        }


        /// <summary>
        /// mdb投影
        /// </summary>
        /// <param name="inMdbPath"></param>
        /// <param name="inSpatialReference"></param>
        /// <param name="outSpatialReference"></param>
        /// <param name="outPath"></param>
        /// <param name="transType"></param>
        /// <param name="transPara"></param>
        /// <returns></returns>
        public bool ExcuteMdbProject(string inMdbPath, object inSpatialReference, object outSpatialReference, string outPath, PrjTransType transType, string transPara)
        {
            string strDataSource = Path.GetFileNameWithoutExtension(outPath);
            string strFeaClsDataSource = "";
            // The output database at outPath is created first, replacing any existing one, because
            // all three passes below write into it.
            if (!CreateNewMdb(outPath))
            {
                return false;
            }

            IWorkspaceFactory aAccessWorkspaceFactory = new AccessWorkspaceFactoryClass();
            // The input is opened through the Access workspace factory, so inMdbPath has to be a
            // personal geodatabase file.
            IWorkspace pWorkspace = aAccessWorkspaceFactory.OpenFromFile(inMdbPath, 0);

            IEnumDataset pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
            pEnumDataset.Reset();
            IDataset pDataSet = pEnumDataset.Next();
            while (pDataSet != null)
            {
                // Standalone feature classes are gathered into one semicolon-terminated list such
                // as "C:\in.mdb\roads;C:\in.mdb\rivers;", so a single BatchProject run handles
                // them all.
                strFeaClsDataSource = strFeaClsDataSource + inMdbPath + "\\" + pDataSet.BrowseName + ";";

                pDataSet = pEnumDataset.Next();
            }
            //批量投影

            if (strFeaClsDataSource != "")
            {
                // The batch results are not checked. Each dataset's outcome appears only in the
                // log file, and the method returns true once all three passes have run.
                ExcuteVectorBatchProject(strFeaClsDataSource, inSpatialReference, outSpatialReference, outPath, transType, transPara);
            }
            //投影要素数据集
            strFeaClsDataSource = "";
            // Feature datasets go through a second batch, passed by dataset path, into the same
            // output database.
            pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            pEnumDataset.Reset();
            IFeatureDataset pFeaDataSet = pEnumDataset.Next() as IFeatureDataset;
            while (pFeaDataSet != null)
            {
                strFeaClsDataSource = strFeaClsDataSource + inMdbPath + "\\" + pFeaDataSet.BrowseName + ";";

                pFeaDataSet = pEnumDataset.Next() as IFeatureDataset;
            }

            //批量投影

            if (strFeaClsDataSource != "")
            {
                ExcuteVectorBatchProject(strFeaClsDataSource, inSpatialReference, outSpatialReference, outPath, transType, transPara);
            }

            //投影栅格数据集
            pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTRasterDataset);
            pEnumDataset.Reset();
            pDataSet = pEnumDataset.Next();
            string strRasterDataSource = "";
            while (pDataSet != null)
            {
                // Rasters are projected one call at a time, each under its own name in outPath.
                strRasterDataSource = inMdbPath + "\\" + pDataSet.BrowseName;
                ExcuteRasterProject(strRasterDataSource, inSpatialReference, outSpatialReference, outPath + "\\" + pDataSet.BrowseName, transType, transPara);
                pDataSet = pEnumDataset.Next();
            }

            return true;

        }

        /// <summary>
        /// Turns the accepted source forms into what the tools take. An IDataset becomes workspace
        /// path + "\" + name. An IEnumDataset is reset and becomes a semicolon-terminated list of
        /// such paths. Any other value, such as a path string, is returned unchanged. IDataset is
        /// tested first.
        /// </summary>
        private object CheckDataSource(object objDatasource)
        {
            if (objDatasource is IDataset)
            {
                IDataset dataSource = objDatasource as IDataset;
                return dataSource.Workspace.PathName + "\\" + dataSource.BrowseName;
            }
            else if (objDatasource is IEnumDataset)
            {
                string strSource = "";
                IEnumDataset dataSource = objDatasource as IEnumDataset;
                dataSource.Reset();
                IDataset pDataSource = dataSource.Next();
                while (pDataSource != null)
                {
                    strSource = strSource + pDataSource.Workspace.PathName + "\\" + pDataSource.BrowseName + ";";
                    pDataSource = dataSource.Next();
                }
                return strSource;
            }
            else
            {
                return objDatasource;
            }
        }
       

        private void CheckInSpatialReference()
        {
        }

        /// <summary>
        /// Normalises the output system. Null stays null. A string containing ".prj" is returned
        /// only if that file exists, otherwise null. Any other string is treated as a coordinate
        /// system name, and non-string values pass through unchanged.
        /// </summary>
        private object CheckOutSpatialReference(object outSpatialReference)
        {
            if (outSpatialReference == null)
            {
                return null;
            }
            if (outSpatialReference is string)
            {
                string spatialRef = outSpatialReference as string;
                if (spatialRef.Contains(".prj"))
                {
                    if (File.Exists(spatialRef))
                    {
                        return outSpatialReference;
                    }
                    else
                    {
                        return null;
                    }
                }
                // A name X is looked up as <root>CoordinateSystems\X.prj. That file is read only
                // for its factory code, and the spatial reference rebuilt from the code is what
                // gets exported. There is no try block here, so any exception reaches the caller
                // of the Excute method.
                string strCoorSys = PathHelper.GetCurrentRootPath() + string.Format(@"CoordinateSystems\{0}.prj", outSpatialReference);
                SpatialReferenceEnvironmentClass poSrs = new SpatialReferenceEnvironmentClass();
                int resCode = poSrs.CreateESRISpatialReferenceFromPRJFile(strCoorSys).FactoryCode;
                ISpatialReference sptRef = ((ISpatialReferenceFactory3)new SpatialReferenceEnvironmentClass()).CreateSpatialReference(resCode);
                SpatialReferenceEnvironmentClass objSreClass = new SpatialReferenceEnvironmentClass();
                string strTempPrj = Path.GetTempPath() + "ValvoTra_tempPRJ.prj";
                //每次只存储一个prj文件，所以需要先删掉前一个再存
                if (File.Exists(strTempPrj))
                {
                    File.Delete(strTempPrj);
                }
                objSreClass.ExportESRISpatialReferenceToPRJFile(strTempPrj, sptRef);
                // Every name conversion returns this same temp path, so a later call replaces the
                // file that a path returned earlier points to.
                return strTempPrj;
            }
            else
            {
                return outSpatialReference;
            }
        }

    }
}
