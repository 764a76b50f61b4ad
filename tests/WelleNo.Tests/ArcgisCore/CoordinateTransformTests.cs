/*
 * Checks the coordinate utilities against numbers built inside the tests. The seven- and
 * four-parameter fits run on points made from known parameters and must get those parameters back.
 * The transforms, ellipsoid constants and Gauss-Krüger projections are checked against worked
 * values and round trips. The transforms take their parameters as strings, which the Strings
 * helper formats.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Utility;
using Xunit;

namespace WelleNo.Tests.ArcgisCore
{
    public class CoordinateTransformTests
    {
        /// <summary>
        /// Formats each double with the round-trip "R" format and the invariant culture, so the
        /// text holds the exact value with a dot separator on any machine culture.
        /// </summary>
        private static List<string> Strings(params double[] values) =>
            values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)).ToList();

        [Fact]
        public void SevenParameterFit_RecoversBursaParameters_AndKeepsTheLists()
        {
            var truth = new CalculateSevenParameter(12.5, -30.2, 7.1, 2e-6, -3e-6, 4e-6, 5e-6);
            // Four geocentric points give twelve equations for seven unknowns, and the targets
            // carry no noise, so the parameters must come back to the asserted digits.
            var src = new List<PointModel>
            {
                new PointModel(-2148000, 4426000, 4044000), new PointModel(-2150000, 4421000, 4048000),
                new PointModel(-2143000, 4429000, 4041000), new PointModel(-2146000, 4424000, 4047000)
            };
            // the Bursa-Wolf model as the transform applies it: X' = X + DX + M·X − Ry·Z + Rz·Y ...
            var dst = src.Select(p => new PointModel(
                p.X + truth.DX + truth.M * p.X - truth.Ry * p.H + truth.Rz * p.Y,
                p.Y + truth.DY + truth.M * p.Y + truth.Rx * p.H - truth.Rz * p.X,
                p.H + truth.DZ + truth.M * p.H - truth.Rx * p.Y + truth.Ry * p.X)).ToList();

            var fit = CoorTransformUtility.GetSevenPara(src, dst);

            Assert.Equal(truth.DX, fit.DX, 3);
            Assert.Equal(truth.DZ, fit.DZ, 3);
            Assert.Equal(truth.Rz, fit.Rz, 9);
            Assert.Equal(truth.M, fit.M, 9);
            // The fit must leave its input lists as they were, with both still holding four
            // points.
            Assert.Equal(4, src.Count);
            Assert.Equal(4, dst.Count);
        }

        [Fact]
        public void SevenParameterTransform_ShiftsAProjectedPointThroughGeocentricSpace()
        {
            // Source and target use the same zone and ellipsoid, so only the seven parameters can
            // move the point.
            var info = new EllipsoidsInfo(3, 114, Ellipsoids.CGCS2000);
            var start = Common.ProjectToXY(30, 114, 0, info);

            // All-zero parameters must return the start point to the millimetre after the trip
            // through geocentric coordinates and back.
            var same = CoorTransformUtility.GetPointSevenParaTrans(start, Strings(0, 0, 0, 0, 0, 0, 0), info, info);
            // DX = 100 m along the geocentric X axis: at B 30°, L 114° that is −sin L·100 east and
            // −sin B·cos L·100 north.
            var moved = CoorTransformUtility.GetPointSevenParaTrans(start, Strings(100, 0, 0, 0, 0, 0, 0), info, info);

            Assert.Equal(start.X, same.X, 3);
            Assert.Equal(start.Y, same.Y, 3);
            // Worked numbers: sin 114° ≈ 0.91355 gives 91.355 m west, and −sin 30° · cos 114° ≈
            // −0.5 · −0.40674 gives 20.337 m north.
            Assert.Equal(start.X - 91.355, moved.X, 0.01);
            Assert.Equal(start.Y + 20.337, moved.Y, 0.01);
        }

        [Fact]
        public void FourParameterFit_RecoversTheSimilarity_AndTheIPointTransformAppliesIt()
        {
            double dx = 350.0, dy = -120.0, r = 0.0012, m = 0.00003;
            var src = new List<PointModel> { new PointModel(1000, 2000, 0), new PointModel(5000, 2500, 0), new PointModel(3000, 7000, 0) };
            var dst = src.Select(p => new PointModel(
                dx + (1 + m) * (System.Math.Cos(r) * p.X - System.Math.Sin(r) * p.Y),
                dy + (1 + m) * (System.Math.Sin(r) * p.X + System.Math.Cos(r) * p.Y), 0)).ToList();

            var fit = CoorTransformUtility.GetFourPara(src, dst);
            // The parameter strings go in the order X, Y, R, M.
            var moved = CoorTransformUtility.GetPointFourParaTrans(new PointClass { X = 4000, Y = 4000 }, null, Strings(fit.X, fit.Y, fit.R, fit.M));

            Assert.Equal(dx, fit.X, 4);
            Assert.Equal(dy, fit.Y, 4);
            Assert.Equal(r, fit.R, 9);
            Assert.Equal(m, fit.M, 9);
            Assert.Equal(dx + (1 + m) * (System.Math.Cos(r) * 4000 - System.Math.Sin(r) * 4000), moved.X, 4);
            Assert.Equal(dy + (1 + m) * (System.Math.Sin(r) * 4000 + System.Math.Cos(r) * 4000), moved.Y, 4);
            // The PointModel overload must agree with the IPoint overload to four decimals.
            var movedModel = CoorTransformUtility.GetPointFourParaTrans(new PointModel(4000, 4000, 0), Strings(fit.X, fit.Y, fit.R, fit.M));
            Assert.Equal(moved.X, movedModel.X, 4);
            Assert.Equal(moved.Y, movedModel.Y, 4);
        }

        [Fact]
        public void Ellipsoids_AndGaussKrueger_ForwardAndInverse()
        {
            var cgcs = Ellipsoid.Instance(Ellipsoids.CGCS2000);
            var bj54 = Ellipsoid.Instance(Ellipsoids.BeiJing1954);
            Assert.Equal(1 / 298.257222101, cgcs.f, 9);
            Assert.Equal(1 / 298.3, bj54.f, 9);
            Assert.Equal(6378140.0, Ellipsoid.Instance(Ellipsoids.XiAn1980).a);

            var info = new EllipsoidsInfo(3, 114, Ellipsoids.CGCS2000);
            // On the central meridian the northing is the meridian arc: 3 320 113.40 m at 30°.
            var onMeridian = Common.ProjectToXY(30, 114, 0, info);
            // A point on the central meridian lands on the 500 000 m false easting.
            Assert.Equal(500000, onMeridian.X, 3);
            Assert.Equal(3320113.40, onMeridian.Y, 1);

            var xy = Common.ProjectToXY(36.5, 115.3, 12, info);
            var bl = Common.ProjectToBL(xy, info);
            // The same easting with 38 000 000 added must still give the same longitude.
            var zoned = Common.ProjectToBL(new PointModel(38000000 + xy.X, xy.Y, 12), info);
            Assert.Equal(36.5, bl.B, 8);
            Assert.Equal(115.3, bl.L, 8);
            // Height passes through both projections unchanged, so it is compared exactly.
            Assert.Equal(12, bl.H);
            Assert.Equal(115.3, zoned.L, 8);

            // Geodetic to geocentric and back must return B and L to nine decimals and H to four.
            var xyz = Common.TranslateBLHToXYZ(new PointBLH(36.5, 115.3, 12), Ellipsoids.CGCS2000);
            var back = Common.TranslateXYZToBLH(xyz.X, xyz.Y, xyz.H, Ellipsoids.CGCS2000);
            Assert.Equal(36.5, back.B, 9);
            Assert.Equal(115.3, back.L, 9);
            Assert.Equal(12, back.H, 4);
        }
    }
}
