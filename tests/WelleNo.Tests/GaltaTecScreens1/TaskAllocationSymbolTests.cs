using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens1
{
    public class TaskAllocationSymbolTests
    {
        /// <summary>
        /// Task allocation draws the sample layer by team and status (samp_team, status), one class per
        /// team and status in the team's colour, and the unassigned points by status alone.
        /// </summary>
        [Fact]
        public void SampleLayerIsDrawnByTeamAndStatus_InTheTeamsColour()
        {
            var layer = new FeatureLayer();
            var completed = new SimpleMarkerSymbolClass { Color = new RgbColorClass { Green = 200 } };
            var red = new RgbColorClass { Red = 255 };
            var list = new List<symbolClass>
            {
                new symbolClass("3", red, "Completed", completed),
                new symbolClass("3", red, "Abandoned", null),
                new symbolClass("3", red, "Other", completed),
                new symbolClass("", null, "Completed", completed),
            };

            new UniqueValueUtil().UniqueValueRenderer(layer, new[] { "samp_team", "status" }, new[] { "Unassigned", "Completed", "Abandoned" }, list);

            var renderer = (IUniqueValueRenderer)layer.Renderer;
            Assert.Equal(2, renderer.FieldCount);
            Assert.Equal("samp_team", renderer.get_Field(0));
            Assert.Equal("status", renderer.get_Field(1));
            // A class without a symbol, or with a status not listed, is not drawn.
            Assert.Equal(2, renderer.ValueCount);
            var team = (IMarkerSymbol)renderer.get_Symbol("3,Completed");
            Assert.Equal(255, ((IRgbColor)team.Color).Red);
            Assert.NotSame(completed, team);
            Assert.Equal(200, ((IRgbColor)completed.Color).Green);
            Assert.Equal(200, ((IRgbColor)((IMarkerSymbol)renderer.get_Symbol(",Completed")).Color).Green);
        }
    }
}
