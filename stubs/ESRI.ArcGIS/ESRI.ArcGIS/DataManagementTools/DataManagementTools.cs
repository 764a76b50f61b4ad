// Stand-in for the Data Management toolbox tools of ESRI.ArcGIS.DataManagementTools: each tool holds its
// parameters for the geoprocessor, which cannot run them in the stand-in.
using ESRI.ArcGIS.Geoprocessor;

namespace ESRI.ArcGIS.DataManagementTools
{
    public abstract class DataManagementTool : IGPProcess
    {
        public abstract string ToolName { get; }
        public string ToolboxName => "Data Management Tools.tbx";
        /// <summary>
        /// Always null in this stub, whereas in ArcGIS each tool returns its parameter values here
        /// as an array for the geoprocessor to read.
        /// </summary>
        public object ParameterInfo => null;
    }

    public class Project : DataManagementTool
    {
        public override string ToolName => "Project";
        public object in_dataset { get; set; }
        public object out_dataset { get; set; }
        public object in_coor_system { get; set; }
        public object out_coor_system { get; set; }
        public object transform_method { get; set; }
    }

    public class ProjectRaster : DataManagementTool
    {
        public override string ToolName => "ProjectRaster";
        public object in_raster { get; set; }
        public object out_raster { get; set; }
        public object in_coor_system { get; set; }
        public object out_coor_system { get; set; }
        public object geographic_transform { get; set; }
    }

    public class BatchProject : DataManagementTool
    {
        public override string ToolName => "BatchProject";
        public object Input_Feature_Class_or_Dataset { get; set; }
        public object Output_Workspace { get; set; }
        public object Output_Coordinate_System { get; set; }
        public object Template_dataset { get; set; }
        public object Derived_Output { get; set; }
        public object Transformation { get; set; }
    }

    public class CreateCustomGeoTransformation : DataManagementTool
    {
        public override string ToolName => "CreateCustomGeoTransformation";
        public object geot_name { get; set; }
        public object in_coor_system { get; set; }
        public object out_coor_system { get; set; }
        public object custom_geot { get; set; }
    }

    public class CheckGeometry : DataManagementTool
    {
        public override string ToolName => "CheckGeometry";
        public object in_features { get; set; }
        public object out_table { get; set; }
    }

    public class CreateFileGDB : DataManagementTool
    {
        public override string ToolName => "CreateFileGDB";
        public object out_folder_path { get; set; }
        public object out_name { get; set; }
    }

    public class CreatePersonalGDB : DataManagementTool
    {
        public override string ToolName => "CreatePersonalGDB";
        public object out_folder_path { get; set; }
        public object out_name { get; set; }
    }
}
