/*
 * Applies four-parameter planar transforms to ArcGIS points and PointModel points. It keeps the
 * parameter strings and reparses them into CalculateFourParamenter on every call. Both methods
 * compute X' = X shift + (1 + M)(cos R·x − sin R·y) and Y' = Y shift + (1 + M)(sin R·x + cos R·y).
 */
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;

namespace WelleNo.Arcgis.Core.Utility
{
    internal class FourParaHelper
    {
        /// <summary>
        /// 四参数
        /// </summary>
        List<string> FourPara;


        public FourParaHelper(List<string> para)
        {
            FourPara = para;
        }

        /// <summary>
        /// 新旧坐标系坐标
        /// </summary>
        /// <param name="oldPoint">需要转换的坐标点</param>
        /// <param name="targetSpatialReference">目标参考系</param>
        /// <returns>转换后的坐标点</returns>
        public IPoint PointPrj(IPoint oldPoint, ISpatialReference targetSpatialReference)
        {
            IPoint newPoint = new PointClass();
            double x = oldPoint.X;
            double y = oldPoint.Y;
            CalculateFourParamenter fourPar = null;
            fourPar = new CalculateFourParamenter(FourPara);
            // The target spatial reference only labels the result. The coordinates come from the
            // formula, not from a projection.
            newPoint.SpatialReference = targetSpatialReference;
            // Example: the strings "100", "200", "0", "1" parse to R = 0 and M = 0, so (10, 20)
            // maps to (110, 220).
            var xNew = fourPar.X + (1 + fourPar.M) * (Math.Cos(fourPar.R) * x - Math.Sin(fourPar.R) * y);
            var yNew = fourPar.Y + (1 + fourPar.M) * (Math.Sin(fourPar.R) * x + Math.Cos(fourPar.R) * y);
            newPoint.PutCoords(xNew, yNew);
            return newPoint;
        }

        /// <summary>
        /// 四参数坐标转换
        /// </summary>
        /// <param name="point">需要转换的坐标点</param>
        /// <returns>转换后的坐标点</returns>
        public PointModel TransformCoord(PointModel point)
        {
            CalculateFourParamenter fourPar = new CalculateFourParamenter(FourPara);
            double x = point.X;
            double y = point.Y;
            return new PointModel()
            {
                PointName = point.PointName,
                X = fourPar.X + (1 + fourPar.M) * (Math.Cos(fourPar.R) * x - Math.Sin(fourPar.R) * y),
                Y = fourPar.Y + (1 + fourPar.M) * (Math.Sin(fourPar.R) * x + Math.Cos(fourPar.R) * y),
                H = point.H
            };
        }

    }
}
