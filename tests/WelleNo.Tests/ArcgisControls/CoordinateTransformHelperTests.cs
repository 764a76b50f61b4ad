using WelleNo.Arcgis.Controls.Model;
using Xunit;

namespace WelleNo.Tests.ArcgisControls
{
    public class CoordinateTransformHelperTests
    {
        /// <summary>
        /// Seven and four parameters become the custom GEOGTRAN text in their fixed order; a wrong
        /// count or no transformation gives an empty text.
        /// </summary>
        [Fact]
        public void TransformationParamBuildsGeogtran()
        {
            var helper = new CoordinateTransformHelper();
            Assert.Equal("GEOGTRAN[METHOD['Coordinate_Frame'],PARAMETER['X_Axis_Translation',1],PARAMETER['Y_Axis_Translation',2],PARAMETER['Z_Axis_Translation',3],"
                + "PARAMETER['X_Axis_Rotation',4],PARAMETER['Y_Axis_Rotation',5],PARAMETER['Z_Axis_Rotation',6],PARAMETER['Scale_Difference',7]]",
                helper.GetTransformationParam(PrjTransType.SevenPara, "1,2,3,4,5,6,7"));
            Assert.Equal("GEOGTRAN[METHOD['Coordinate_Frame'],PARAMETER['X_Axis_Translation',10],PARAMETER['Y_Axis_Translation',20],PARAMETER['Z_Axis_Translation',0],"
                + "PARAMETER['X_Axis_Rotation',0],PARAMETER['Y_Axis_Rotation',0],PARAMETER['Z_Axis_Rotation',0.5],PARAMETER['Scale_Difference',3]]",
                helper.GetTransformationParam(PrjTransType.FourPara, "10,20,0.5,3"));
            Assert.Equal("", helper.GetTransformationParam(PrjTransType.SevenPara, "1,2,3,4"));
            Assert.Equal("", helper.GetTransformationParam(PrjTransType.FourPara, "1,2,3,4,5,6,7"));
            Assert.Equal("", helper.GetTransformationParam(PrjTransType.None, "1,2,3,4"));
        }

        /// <summary>
        /// A transformation that cannot be created stops the projection with false.
        /// </summary>
        [Fact]
        public void RasterProjectStopsWhenTheTransformationFails()
        {
            Assert.False(new CoordinateTransformHelper().ExcuteRasterProject("in.tif", "in.prj", null, "out.tif", PrjTransType.FourPara, "10,20,0.5,3"));
        }
    }
}
