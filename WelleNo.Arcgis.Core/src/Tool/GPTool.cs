using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Resources;
using System.Collections.Generic;
using WelleNo.Utility.Common;
using ESRI.ArcGIS.Display;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Controls;
using ESRI.ArcGIS.Carto;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// 工具箱模式
    /// </summary>
    public class GPTool
    { 
        /// <summary>
        /// gp执行过程是否成功
        /// </summary>
        public bool Success { get; private set; } = false;

        /// <summary>
        /// 结果字符串
        /// </summary>
        public string Result { get; private set; }
 
        /// <summary>
        /// Shared by every GPTool instance and every thread, so messages and results from
        /// concurrent runs read from the same geoprocessor.
        /// </summary>
        public static Geoprocessor Geoprocessor { get;  set; } = new Geoprocessor();

        /// <summary>
        /// 执行gp工具
        /// </summary>
        /// <param name="name">工具名</param>
        /// <param name="param">参数数组</param>
        public void Run(string name, IVariantArray param)
        {
            // Success and Result stay set from earlier runs; Result is only appended to, so
            // messages accumulate across calls on one instance.
            try
            {
                #region 利用结果对象返回结果(最优选)

                // Passing null as the cancel tracker means the run cannot be cancelled from here.
                IGeoProcessorResult gp_result = Geoprocessor.Execute(name, param, null) as IGeoProcessorResult;

                IGPUtilities3 gpUtilities = new GPUtilitiesClass();
                IQueryFilter queryFilter = null;

                // Messages are collected only when the tool produced at least one output; a run
                // with no outputs leaves Result unchanged.
                if (gp_result != null && gp_result.OutputCount > 0)
                {
                    // 返回输出;
                    if (gp_result.GetOutput(0).DataType.Name.Equals("DEFeatureClass") || gp_result.GetOutput(0).DataType.Name.Equals("GPFeatureLayer"))
                    {
                        // The decoded feature class and query filter are local and discarded, so
                        // callers get only Success and Result.
                        IFeatureClass fc;

                        //01 - Pass in the output returned from the Execute method of the Geoprocessor.
                        //Any layer files used as inputs will be returned as feature layers.
                        //02 - Layer files inside a geodatabase just return as a string of the catalog path.  You cannot just use this path as a dataset.
                        //This function will take the catalog path to the layerfile and convert it to a IFeatureClass and IQueryFilter if there is a definition query on the layer file
                        gpUtilities.DecodeFeatureLayer(gp_result.GetOutput(0), out fc, out queryFilter);
                    }

                    // Called before the status check so the printed Result already holds this
                    // run's messages.
                    ReturnMessages(Geoprocessor);
                }


                // 得到执行的结果状态返回码
                if (gp_result != null && gp_result.Status == esriJobStatus.esriJobSucceeded)
                {
                    // Success only when the job status is succeeded; a null result counts as
                    // failure.
                    Success = true;
                    Console.WriteLine(Result);
                }
                else
                {
                    Success = false;
                    Console.WriteLine(Result);
                }
                #endregion

            }
            catch (System.Exception generalError)
            {
                // Any exception becomes Success = false; the exception itself is not rethrown, so
                // callers must check Success.
                Success = false;
                Console.WriteLine(generalError.Message);

                // 打印错误信息
                ReturnMessages(Geoprocessor);
            }
        }

        /// <summary>
        /// 执行gp工具
        /// </summary>
        /// <param name="process">已组装好的IGPProcess对象</param>
        public void Run(IGPProcess process)
        {
            // Same flow as the name-based overload, but the tool and its parameters come from an
            // assembled IGPProcess.
            try
            {
                #region 利用结果对象返回结果

                // Blocks until the tool finishes, with no cancel tracker.
                IGeoProcessorResult gp_result = Geoprocessor.Execute(process, null) as IGeoProcessorResult;

                IGPUtilities3 gpUtilities = new GPUtilitiesClass();
                IQueryFilter queryFilter = null;

                // Only the first output is inspected; further outputs are ignored.
                if (gp_result != null && gp_result.OutputCount > 0)
                {
                    // 返回输出;
                    if (gp_result.GetOutput(0).DataType.Name.Equals("DEFeatureClass") || gp_result.GetOutput(0).DataType.Name.Equals("GPFeatureLayer"))
                    {
                        IFeatureClass fc;

                        //01 - Pass in the output returned from the Execute method of the Geoprocessor.
                        //Any layer files used as inputs will be returned as feature layers.
                        //02 - Layer files inside a geodatabase just return as a string of the catalog path.  You cannot just use this path as a dataset.
                        //This function will take the catalog path to the layerfile and convert it to a IFeatureClass and IQueryFilter if there is a definition query on the layer file
                        gpUtilities.DecodeFeatureLayer(gp_result.GetOutput(0), out fc, out queryFilter);
                    }

                    ReturnMessages(Geoprocessor);
                }


                // 得到执行的结果状态返回码
                if (gp_result != null && gp_result.Status == esriJobStatus.esriJobSucceeded)
                {
                    // A null result or any status other than succeeded sets Success to false.
                    Success = true;
                    Console.WriteLine(Result);
                }
                else
                {
                    Success = false;
                    Console.WriteLine(Result);
                }
                #endregion

            }
            catch (System.Exception generalError)
            {
                // Errors are swallowed here; the geoprocessor messages are still appended to
                // Result for diagnosis.
                Success = false;
                Console.WriteLine(generalError.Message);

                // 打印错误信息
                ReturnMessages(Geoprocessor);
            }
        }
         
        /// <summary>
        /// 执行gp工具 异步方式
        /// </summary>
        /// <param name="name">工具名</param>
        /// <param name="param">参数数组</param>
        /// <returns></returns>
        public async Task RunAsync(string name, IVariantArray param)
        {
            // The whole body runs on a thread-pool thread, while the shared static Geoprocessor is
            // also reachable from other callers.
            await Task.Run(() =>
            {
                try
                {
                    #region 利用结果对象返回结果

                    // ExecuteAsync returns immediately, so the job is waited on until it leaves
                    // its pending states before the status is read below.
                    IGeoProcessorResult gp_result = Geoprocessor.ExecuteAsync(name, param) as IGeoProcessorResult;
                    WaitForJob(gp_result);

                    IGPUtilities3 gpUtilities = new GPUtilitiesClass();
                    IQueryFilter queryFilter = null;

                    // OutputCount may be zero for a finished job, in which case no messages are
                    // collected.
                    if (gp_result != null && gp_result.OutputCount > 0)
                    {
                        // 返回输出;
                        if (gp_result.GetOutput(0).DataType.Name.Equals("DEFeatureClass") || gp_result.GetOutput(0).DataType.Name.Equals("GPFeatureLayer"))
                        {
                            IFeatureClass fc;

                            //01 - Pass in the output returned from the Execute method of the Geoprocessor.
                            //Any layer files used as inputs will be returned as feature layers.
                            //02 - Layer files inside a geodatabase just return as a string of the catalog path.  You cannot just use this path as a dataset.
                            //This function will take the catalog path to the layerfile and convert it to a IFeatureClass and IQueryFilter if there is a definition query on the layer file
                            gpUtilities.DecodeFeatureLayer(gp_result.GetOutput(0), out fc, out queryFilter);
                        }

                        ReturnMessages(Geoprocessor);
                    }


                    // 得到执行的结果状态返回码
                    if (gp_result != null && gp_result.Status == esriJobStatus.esriJobSucceeded)
                    {
                        // Success reflects the final job state.
                        Success = true;
                        Console.WriteLine(Result);
                    }
                    else
                    {
                        Success = false;
                        Console.WriteLine(Result);
                    }
                    #endregion

                }
                catch (System.Exception generalError)
                {
                    // Success is written from a worker thread; read it only after awaiting the
                    // returned task.
                    Success = false;
                    Console.WriteLine(generalError.Message);

                    // 打印错误信息
                    ReturnMessages(Geoprocessor);
                }
            });
        }

        /// <summary>
        /// 执行gp工具 异步方式
        /// </summary>
        /// <param name="process">已组装好的IGPProcess对象</param>
        /// <returns></returns>
        public async Task RunAsync(IGPProcess process)
        {
            // Runs the submission on a thread-pool thread; awaiting this task waits for
            // the tool to finish.
            await Task.Run(() =>
            {
                try
                {
                    #region 利用结果对象返回结果

                    // Async submission; the job is waited on before status and outputs are
                    // inspected below.
                    IGeoProcessorResult gp_result = Geoprocessor.ExecuteAsync(process) as IGeoProcessorResult;
                    WaitForJob(gp_result);

                    IGPUtilities3 gpUtilities = new GPUtilitiesClass();
                    IQueryFilter queryFilter = null;

                    if (gp_result != null && gp_result.OutputCount > 0)
                    {
                        // 返回输出;
                        if (gp_result.GetOutput(0).DataType.Name.Equals("DEFeatureClass") || gp_result.GetOutput(0).DataType.Name.Equals("GPFeatureLayer"))
                        {
                            IFeatureClass fc;

                            //01 - Pass in the output returned from the Execute method of the Geoprocessor.
                            //Any layer files used as inputs will be returned as feature layers.
                            //02 - Layer files inside a geodatabase just return as a string of the catalog path.  You cannot just use this path as a dataset.
                            //This function will take the catalog path to the layerfile and convert it to a IFeatureClass and IQueryFilter if there is a definition query on the layer file
                            gpUtilities.DecodeFeatureLayer(gp_result.GetOutput(0), out fc, out queryFilter);
                        }

                        // Appends whatever messages the shared geoprocessor holds at this moment.
                        ReturnMessages(Geoprocessor);
                    }


                    // 得到执行的结果状态返回码
                    if (gp_result != null && gp_result.Status == esriJobStatus.esriJobSucceeded)
                    {
                        // Only a succeeded status counts; other final states report failure.
                        Success = true;
                        Console.WriteLine(Result);
                    }
                    else
                    {
                        Success = false;
                        Console.WriteLine(Result);
                    }
                    #endregion

                }
                catch (System.Exception generalError)
                {
                    // Exceptions from submission or output decoding end up here and are not
                    // propagated.
                    Success = false;
                    Console.WriteLine(generalError.Message);

                    // 打印错误信息
                    ReturnMessages(Geoprocessor);
                }
            });
        }

        /// <summary>
        /// Appends every message of the geoprocessor to Result, one per line, and echoes each to
        /// the console.
        /// </summary>
        private void ReturnMessages(Geoprocessor gp)
        {
            // With zero messages Result is left untouched, so it can stay null.
            if (gp.MessageCount > 0)
            {
                // Index runs from 0 to MessageCount - 1, for example 0..2 when there are three
                // messages.
                for (int Count = 0; Count <= gp.MessageCount - 1; Count++)
                {
                    Console.WriteLine(gp.GetMessage(Count));
                    this.Result = this.Result + gp.GetMessage(Count) + "\n";
                }
            }
        }

        /// <summary>
        /// Blocks until the job has left its new, submitted, waiting and executing states.
        /// </summary>
        private static void WaitForJob(IGeoProcessorResult result)
        {
            while (result != null && (result.Status == esriJobStatus.esriJobNew || result.Status == esriJobStatus.esriJobSubmitted || result.Status == esriJobStatus.esriJobWaiting || result.Status == esriJobStatus.esriJobExecuting))
            {
                Thread.Sleep(100);
            }
        }



        /// <summary>
        /// 通过传入工具箱名称、工具名称和一个参数名-值对字典运行一个gp工具
        /// </summary>
        /// <param name="toolBoxName">工具箱名称</param>
        /// <param name="toolName">工具名称</param>
        /// <param name="argTable">含有工具参数名称-值对的字典</param>
        /// <returns>bool表示gp工具是否已经完成(不一定成功)，未成功不返回消息，否则返回gp消息交前台显示</returns>
        public static KeyValuePair<bool, IGPMessages> RunGeoprocessingUi(string toolBoxName, string toolName, Dictionary<string, string> argTable)
        {
            // The waiting indicator is shown while the tool is loaded and its parameters filled;
            // it is closed before the modal dialog opens.
            WaitHelper.StartWaiting();

            // The helper is needed as IGPToolCommandHelper2 to set the tool by name and read its
            // parameters.
            GPToolCommandHelper gpHelper = new GPToolCommandHelperClass();

            if (!(gpHelper is IGPToolCommandHelper2 gpToolHelper))
            {
                // This early return leaves the waiting indicator open, since CloseWaiting is not
                // reached.
                return new KeyValuePair<bool, IGPMessages>(false, null);
            }

            IArray paraArray;
            try
            {
            // 设置需要执行的gp工具
            gpToolHelper.SetToolByName(toolBoxName, toolName);

            // 获得已经设置的参数信息数组
            paraArray = gpToolHelper.Tool.ParameterInfo;

            // 根据名称修改设置的参数信息
            for (int i = 0; i < paraArray.Count; i++)
            {
                // Parameters are matched by their internal name, which must equal the dictionary
                // key exactly; case matters.
                IGPParameter param = (IGPParameter)paraArray.get_Element(i);
                IGPParameterEdit paramEdit = (IGPParameterEdit)param;
                string paramName = param.Name;

                // Parameters without a matching key keep the tool's defaults, and keys naming no
                // parameter are ignored.
                if (argTable.ContainsKey(paramName))
                {
                    IGPDataType paramType = param.DataType;
                    string value = argTable[paramName];
                    // The string value is converted by the parameter's own data type, so it must
                    // be in a form that type accepts.
                    paramEdit.Value = paramType.CreateValue(value);
                }
            }
            }
            catch
            {
                WaitHelper.CloseWaiting();
                throw;
            }

            // 显示交互式gp工具框

            WaitHelper.CloseWaiting();

            // Blocks until the user closes the dialog; successed tells whether the tool ran, not
            // whether it succeeded.
            gpHelper.InvokeModal(0, paraArray, out bool successed, out IGPMessages messages);

            return new KeyValuePair<bool, IGPMessages>(successed, messages);
        }
    }
}
