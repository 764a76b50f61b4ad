/*
 * Writes a small GPX file to a temporary path and reads it back with DocumentUtility.GpxToList,
 * checking the points, ids, times and creator it yields. It then rewrites the same file to test a
 * waypoint whose comment is not a date, and an empty file. The finally block deletes the file
 * whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class GpxTests
    {
        [Fact]
        public void WaypointsAreSamples_TrackPointsFollow_CreatorReturned()
        {
            var file = Path.Combine(Path.GetTempPath(), "welleno009_" + Guid.NewGuid().ToString("N") + ".gpx");
            File.WriteAllText(file, @"<?xml version=""1.0""?>
<gpx version=""1.1"" creator=""GS-12"" xmlns=""http://www.topografix.com/GPX/1/1"">
  <wpt lat=""24.5"" lon=""46.25""><ele>612.5</ele><name>S-001</name><time>2024-03-01T08:00:00Z</time></wpt>
  <trk><trkseg>
    <trkpt lat=""24.51"" lon=""46.26""><ele>610</ele></trkpt>
    <trkpt lat=""24.52"" lon=""46.27""><cmt>2024-03-01 09:30:00</cmt></trkpt>
  </trkseg></trk>
</gpx>");
            try
            {
                var points = DocumentUtility.GpxToList(file, out var creator);
                Assert.Equal("GS-12", creator);
                // Ids run 1, 2, 3 in document order, with the waypoint first and the two track
                // points after it.
                Assert.Equal(new long[] { 1, 2, 3 }, points.Select(p => p.Id));
                var sample = points[0];
                Assert.True(sample.IfSample);
                Assert.Equal("S-001", sample.SampleId);
                Assert.Equal(24.5, sample.Lat);
                Assert.Equal(46.25, sample.Lon);
                Assert.Equal(612.5, sample.Ele);
                // The waypoint's time ends in Z and is expected back in local time.
                Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc).ToLocalTime(), sample.Time);
                Assert.False(points[1].IfSample);
                Assert.Equal(46.27, points[2].Lon);
                // The second track point has no time element, and the text of its comment is read
                // as the time.
                Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), points[2].Time);

                // A waypoint comment that is no date leaves the time unset.
                File.WriteAllText(file, @"<gpx creator=""GS-12""><wpt lat=""24.5"" lon=""46.25""><cmt>near the well</cmt></wpt></gpx>");
                // This document has no GPX namespace and is still read.
                Assert.Equal(DateTime.MinValue, DocumentUtility.GpxToList(file, out _).Single().Time);
                // An empty file is no GPX document.
                File.WriteAllText(file, "");
                Assert.Throws<XmlException>(() => DocumentUtility.GpxToList(file, out _));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
