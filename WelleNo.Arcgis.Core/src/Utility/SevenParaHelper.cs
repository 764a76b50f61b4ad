/*
 * Converts plane coordinates between two coordinate systems with a seven-parameter transform.
 * Transform parses the parameter strings and passes the point through the Common helpers with
 * InitialInfo, giving geocentric X, Y, Z held in X, Y, H. It then applies TransformCoord and goes
 * back through the Common helpers with TargetInfo to plane coordinates. PointPrj wraps Transform
 * for ArcGIS points. The three fields are set once in the constructor and read on every call.
 */
using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace WelleNo.Arcgis.Core.Utility
{
    internal class SevenParaHelper
    {
        /// <summary>
        /// 七参数
        /// </summary>
        List<string> SevenPara;

        /// <summary>
        /// 初始坐标系信息
        /// </summary>
        EllipsoidsInfo InitialInfo;

        /// <summary>
        /// 目标坐标系信息
        /// </summary>
        EllipsoidsInfo TargetInfo;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="para">七参数</param>
        /// <param name="initialInfo">原始xoy坐标系信息</param>
        /// <param name="targetInfo">目标xoy坐标系信息</param>
        public SevenParaHelper(List<string> para, EllipsoidsInfo initialInfo, EllipsoidsInfo targetInfo)
        {
            SevenPara = para;
            InitialInfo = initialInfo;
            TargetInfo = targetInfo;
        }

        /// <summary>
        /// 原始地理坐标系转换为新的地理坐标系
        /// </summary>
        /// <param name="oldPoint"></param>
        /// <param name="targetSpatialReference"></param>
        /// <returns></returns>
        public IPoint PointPrj(IPoint oldPoint, ISpatialReference targetSpatialReference)
        {
            IPoint newPoint = new PointClass();
            double x = oldPoint.X;
            double y = oldPoint.Y;
            double h = oldPoint.Z;
            // Z is copied from the input point. PutCoords below sets only X and Y, so the
            // transformed height in np.H is not written to the returned point.
            newPoint.Z = (h);
            newPoint.SpatialReference = targetSpatialReference;
            PointModel p = new PointModel(x, y, h);
            PointModel np = this.Transform(p);
            newPoint.PutCoords(np.X, np.Y);
            return newPoint;
        }

        /// <summary>
        /// 将点进行七参数坐标转换，需要注意的是，计算七参数和转换坐标时所用的坐标系的类型目前仅支持原始系统：XYH 转换后系统：XYH
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public PointModel Transform(PointModel point)
        {
            // The strings are parsed on every call in the order DX, DY, DZ, Rx, Ry, Rz, M, so at
            // least seven entries are needed.
            CalculateSevenParameter sevenPara = new CalculateSevenParameter(SevenPara);
            PointModel point3D = Common.TranslateBLHToXYZ(Common.ProjectToBL(point, InitialInfo), InitialInfo.Ellipsoids);
            PointModel newPoint3D = TransformCoord(point3D, sevenPara);
            PointBLH pointBLH = Common.TranslateXYZToBLH(newPoint3D.X, newPoint3D.Y, newPoint3D.H, TargetInfo.Ellipsoids);
            PointModel pointModel = Common.ProjectToXY(pointBLH.B, pointBLH.L, pointBLH.H, TargetInfo);
            // Keeps the input point's name on the result.
            pointModel.PointName = point.PointName;
            return pointModel;
        }

        /// <summary>
        /// 使用七参数将地心XYZ坐标系转为目标地心XYZ坐标系
        /// </summary>
        /// <param name="point3D"></param>
        /// <param name="sevenPara"></param>
        /// <returns></returns>
        private static PointModel TransformCoord(PointModel point3D, CalculateSevenParameter sevenPara)
        {
            //原始XYZ
            double x0 = point3D.X;
            double y0 = point3D.Y;
            double z0 = point3D.H;

            //目标XYZ矩阵
            var newXYZ = Matrix<double>.Build;
            Matrix<double> positionNew = newXYZ.Dense(3, 1);

            //原始XYZ+七参数矩阵
            var posionAndPara = Matrix<double>.Build;
            Matrix<double> positionAndPara = posionAndPara.Dense(7, 1);

            //旋转矩阵
            var rotationMat = Matrix<double>.Build;
            // Each row is the linearised Bursa-Wolf form, with unknowns ordered DX, DY, DZ, M, Rx,
            // Ry, Rz. This is the same column order CalculateSevenParameter.Calculate fits, so
            // fitted parameters can be applied here directly.
            Matrix<double> rotationMatrix = rotationMat.Dense(3, 7, 0);

            //计算矩阵
            var calculateMat = Matrix<double>.Build;
            Matrix<double> calculateMatrix = calculateMat.Dense(3, 1, 0);

            positionNew[0, 0] = x0;
            positionNew[1, 0] = y0;
            positionNew[2, 0] = z0;

            //遍历计算：布尔莎七参数
            rotationMatrix[0, 0] = (double)1;
            rotationMatrix[0, 3] = x0;
            rotationMatrix[0, 5] = -z0;
            rotationMatrix[0, 6] = y0;

            rotationMatrix[1, 1] = (double)1;
            rotationMatrix[1, 3] = y0;
            rotationMatrix[1, 4] = z0;
            rotationMatrix[1, 6] = -x0;

            rotationMatrix[2, 2] = (double)1;
            rotationMatrix[2, 3] = z0;
            rotationMatrix[2, 4] = -y0;
            rotationMatrix[2, 5] = x0;

            positionAndPara[0, 0] = sevenPara.DX;
            positionAndPara[1, 0] = sevenPara.DY;
            positionAndPara[2, 0] = sevenPara.DZ;
            positionAndPara[3, 0] = sevenPara.M;
            positionAndPara[4, 0] = sevenPara.Rx;
            positionAndPara[5, 0] = sevenPara.Ry;
            positionAndPara[6, 0] = sevenPara.Rz;


            // Gives X' = X + DX + M·X − Ry·Z + Rz·Y, Y' = Y + DY + M·Y + Rx·Z − Rz·X, and Z' = Z +
            // DZ + M·Z − Rx·Y + Ry·X. The rotations multiply coordinates directly, as small angles
            // in radians. Example: DX = 10, M = 0.000001 and no rotation take (1000, 2000, 3000)
            // to (1010.001, 2000.002, 3000.003).
            calculateMatrix = (positionNew + (rotationMatrix * positionAndPara));


            return new PointModel()
            {
                PointName = point3D.PointName,
                X = calculateMatrix[0, 0],
                Y = calculateMatrix[1, 0],
                H = calculateMatrix[2, 0]
            };
        }
    }
}
