// Stand-in for the geoprocessor of ESRI.ArcGIS.Geoprocessor / ESRI.ArcGIS.Geoprocessing /
// ESRI.ArcGIS.GeoprocessingUI, and IGPMessages, which ArcObjects declares in ESRI.ArcGIS.Geodatabase.
// There is no geoprocessing engine and there are no toolboxes: every run fails with a message saying
// so, which the geoprocessor's messages also report.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
    public interface IGPProcess
    {
        string ToolName { get; }
        string ToolboxName { get; }
        object ParameterInfo { get; }
    }

    public class Geoprocessor
    {
        private readonly List<string> messages = new List<string>();
        public bool OverwriteOutput { get; set; }
        public bool AddOutputsToMap { get; set; }
        public int MessageCount => messages.Count;
        public string GetMessage(int index) => messages[index];
        public void ClearMessages() => messages.Clear();
        /// <summary>
        /// The value is dropped, so no environment setting reaches a tool, while ArcObjects stores
        /// it for the tools that run after.
        /// </summary>
        public void SetEnvironmentValue(string name, object value) { }

        private object Fail(string tool)
        {
            var text = "Geoprocessing is not available in the ArcGIS stand-in: " + tool;
            messages.Add(text);
            throw new COMException(text);
        }

        public object Execute(string name, IVariantArray parameters, ITrackCancel trackCancel) => Fail(name);
        public object Execute(IGPProcess process, ITrackCancel trackCancel) => Fail(process?.ToolName);
        /// <summary>
        /// Fails at once, where ArcObjects queues the tool and returns a result to poll.
        /// </summary>
        public object ExecuteAsync(string name, IVariantArray parameters) => Fail(name);
        public object ExecuteAsync(IGPProcess process) => Fail(process?.ToolName);
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IGPMessages
    {
        int Count { get; }
        string GetMessage(int index);
    }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPDataType
    {
        string Name { get; }
        IGPValue CreateValue(string text);
    }

    public interface IGPValue
    {
        IGPDataType DataType { get; }
        string GetAsText();
    }

    public interface IGeoProcessorResult
    {
        int OutputCount { get; }
        IGPValue GetOutput(int index);
        esriJobStatus Status { get; }
        int MessageCount { get; }
        string GetMessage(int index);
    }
    public interface IGeoProcessorResult2 : IGeoProcessorResult { }

    public interface IGPUtilities
    {
        void DecodeFeatureLayer(IGPValue value, out IFeatureClass featureClass, out IQueryFilter queryFilter);
    }
    public interface IGPUtilities2 : IGPUtilities { }
    public interface IGPUtilities3 : IGPUtilities2 { }

    /// <summary>No geoprocessing values exist to decode.</summary>
    public class GPUtilities : IGPUtilities3
    {
        public void DecodeFeatureLayer(IGPValue value, out IFeatureClass featureClass, out IQueryFilter queryFilter) =>
            throw new COMException("Geoprocessing is not available in the ArcGIS stand-in.");
    }
    public class GPUtilitiesClass : GPUtilities { }

    public interface IGPParameter
    {
        string Name { get; }
        IGPDataType DataType { get; }
        IGPValue Value { get; }
    }

    public interface IGPParameterEdit : IGPParameter
    {
        new IGPValue Value { get; set; }
    }

    public interface IGPTool
    {
        string Name { get; }
        IArray ParameterInfo { get; }
    }
}

namespace ESRI.ArcGIS.GeoprocessingUI
{
    public interface IGPToolCommandHelper2
    {
        void SetToolByName(string toolboxName, string toolName);
        IGPTool Tool { get; }
    }

    /// <summary>There are no toolboxes: setting a tool by name fails, and so does showing its dialog.</summary>
    public class GPToolCommandHelper
    {
        public void InvokeModal(int hWnd, IArray parameters, out bool ok, out IGPMessages messages) =>
            throw new COMException("Geoprocessing tools are not available in the ArcGIS stand-in.");
    }

    public class GPToolCommandHelperClass : GPToolCommandHelper, IGPToolCommandHelper2
    {
        public IGPTool Tool { get; private set; }
        public void SetToolByName(string toolboxName, string toolName) =>
            throw new COMException("Geoprocessing tools are not available in the ArcGIS stand-in: " + toolboxName + "/" + toolName);
    }
}
