/*
 * Repeats the steps of the track import without its view model. It reads a GPX file, splits the
 * waypoints (the samples) from the track points, and builds three layers in WGS 84 from them with
 * DocumentUtility.CreateShpByList, then checks their features. The finally block deletes the
 * temporary file.
 */
using System;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens1
{
    public class TrackGpxImportTests
    {
        /// <summary>
        /// Track management's import (GpxToWord, on a view model that takes its window) reads the GPX file,
        /// keeps the waypoints as the report's samples and makes the sample, track-point and track-line
        /// layers in WGS 84; the first and last track points
        /// are labelled start and end (track points carry no name).
        /// </summary>
        [Fact]
        public void WaypointsAreTheReportSamples_TrackPointsMakeLabelledPointsAndOneLine()
        {
            // A fresh name on each run keeps runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), "welleno009_" + Guid.NewGuid().ToString("N") + ".gpx");
            File.WriteAllText(file, @"<?xml version=""1.0""?>
<gpx version=""1.1"" creator=""GS-12"" xmlns=""http://www.topografix.com/GPX/1/1"">
  <wpt lat=""24.5"" lon=""46.25""><name>S-001</name></wpt>
  <trk><trkseg>
    <trkpt lat=""24.51"" lon=""46.26"" />
    <trkpt lat=""24.52"" lon=""46.27"" />
    <trkpt lat=""24.53"" lon=""46.28"" />
  </trkseg></trk>
</gpx>");
            try
            {
                var gpsData = DocumentUtility.GpxToList(file, out _);
                var sampleList = gpsData.FindAll(p => p.IfSample);
                var trackPoints = gpsData.FindAll(p => !p.IfSample);
                // WKID 4326 is the EPSG code for WGS 84 longitude and latitude.
                var wgs84 = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                var samples = DocumentUtility.CreateShpByList(sampleList, "Sample", wgs84, esriGeometryType.esriGeometryPoint);
                // The track-point layer and the line layer are built with true as the last
                // argument, and the sample layer is built without it.
                var points = DocumentUtility.CreateShpByList(trackPoints, "TackPoint", wgs84, esriGeometryType.esriGeometryPoint, true);
                var line = DocumentUtility.CreateShpByList(trackPoints, "TrackLine", wgs84, esriGeometryType.esriGeometryPolyline, true);

                Assert.Equal("S-001", sampleList.Single().SampleId);
                Assert.Equal(1, samples.FeatureClass.FeatureCount(null));
                var sample = (IPoint)samples.FeatureClass.Search(null, false).NextFeature().Shape;
                // The point's X is the longitude and its Y the latitude.
                Assert.Equal(46.25, sample.X);
                Assert.Equal(24.5, sample.Y);

                var sid = points.FeatureClass.FindField("Sid");
                var cursor = points.FeatureClass.Search(null, false);
                // Three features are read from the cursor, which the test expects to return them
                // in track order.
                var labels = Enumerable.Range(0, 3).Select(_ => cursor.NextFeature().get_Value(sid) as string).ToArray();
                // Only the first and last points get a label; the middle one has none.
                Assert.Equal(new[] { "起点(Start):", null, "终点(End):" }, labels);

                Assert.Equal(esriGeometryType.esriGeometryPolyline, line.FeatureClass.ShapeType);
                var track = (IPointCollection)line.FeatureClass.Search(null, false).NextFeature().Shape;
                // All three track points make one polyline, whose last vertex lies at the last
                // point's longitude.
                Assert.Equal(3, track.PointCount);
                Assert.Equal(46.28, track.get_Point(2).X);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
