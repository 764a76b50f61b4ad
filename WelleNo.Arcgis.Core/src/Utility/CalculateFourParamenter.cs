/*
 * Holds the four parameters of a planar similarity transform: two shifts, a rotation R, and a
 * scale offset M applied as 1 + M. It fits them by least squares from matched point pairs.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// 四参数计算结果
    /// </summary>
    public class CalculateFourParamenter
    {
        /// <summary>
        /// Needs at least four strings in this order: X shift, Y shift, rotation, scale. PointList
        /// stays null, so SwapXYCalculate needs the point-pair constructor.
        /// </summary>
        public CalculateFourParamenter(List<string> para)
        {
            this.X = Convert.ToDouble(para[0]);
            this.Y = Convert.ToDouble(para[1]);
            this.R = Convert.ToDouble(para[2]);
            // A full scale factor becomes an offset: "1.000012" gives 0.000012, while "0.000012"
            // is kept as is.
            this.M = (Math.Abs(Convert.ToDouble(para[3])) > 0.5) ? Convert.ToDouble(para[3]) - 1 : Convert.ToDouble(para[3]);
        }

        /// <summary>
        /// X坐标平移
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y坐标平移
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 尺度变化系数
        /// </summary>
        public double M { get; set; }

        /// <summary>
        /// 旋转角
        /// </summary>
        public double R { get; set; }

        /// <summary>
        /// 已知的坐标系中的坐标
        /// </summary>
        public List<PointModel> PointList { get; set; }

        /// <summary>
        /// 目标坐标系的坐标
        /// </summary>
        public List<PointModel> ResultPointList { get; set; }

        /// <summary>
        /// 四参数计算
        /// </summary>
        private void Calculate()
        {
            //组建矩阵
            MatrixBuilder<double> mat = Matrix<double>.Build;
            // There are two rows per pair and four unknowns, so at least two pairs are needed.
            // ResultPointList must be at least as long as PointList.
            Matrix<double> matrixA = mat.Dense(PointList.Count * 2, 4, 0);//系数矩阵
            Matrix<double> matrixL = mat.Dense(PointList.Count * 2, 2, 0);
            Matrix<double> result = mat.Dense(4, 1);
            // Every weight is 1, so this is ordinary least squares.
            double p = mat.One;//权值
            for (int i = 0; i < PointList.Count; i++)
            {
                // Row 2i models target X = X shift − b·Y + a·X, and row 2i+1 models target Y = Y
                // shift + b·X + a·Y, where a = (1 + M)cos R and b = (1 + M)sin R.
                matrixA[i * 2, 0] = 1;
                matrixA[i * 2, 1] = 0;
                matrixA[i * 2, 2] = -PointList[i].Y;
                matrixA[i * 2, 3] = PointList[i].X;
                matrixA[i * 2 + 1, 0] = 0;
                matrixA[i * 2 + 1, 1] = 1;
                matrixA[i * 2 + 1, 2] = PointList[i].X;
                matrixA[i * 2 + 1, 3] = PointList[i].Y;
                matrixL[i * 2, 0] = ResultPointList[i].X;
                matrixL[i * 2, 1] = -PointList[i].X;
                matrixL[i * 2 + 1, 0] = ResultPointList[i].Y;
                matrixL[i * 2 + 1, 1] = -PointList[i].Y;
            }
            //求解坐标变换参数x 注意右乘与左乘，一定要乘到正确的位置上
            //X=(AT*p*A)-1 * AT * P * L;
            result = (matrixA.Transpose() * p * matrixA).Inverse() * matrixA.Transpose() * p * matrixL;
            X = result[0, 0];
            Y = result[1, 0];
            // So R = atan(b/a), which lies within ±π/2, and M = √(a² + b²) − 1. For example, b = 0
            // and a = 1.00002 give R = 0 and M = 0.00002.
            R = Math.Atan(result[2, 0] / result[3, 0]);
            M = Math.Sqrt(result[2, 0] * result[2, 0] + result[3, 0] * result[3, 0]) - 1;

        }
        /// <summary>
        /// 四参数计算_XY对调
        /// </summary>
        public void SwapXYCalculate()
        {
            // Both lists stay swapped after the fit, so a second call swaps them back.
            PointList = PointList.Select(p => new PointModel(p.Y, p.X, p.H)).ToList();
            ResultPointList = ResultPointList.Select(p => new PointModel(p.Y, p.X, p.H)).ToList();
            Calculate();
        }

        /// <summary>
        /// 四参数,传入初始坐标系中的坐标点和目标坐标系的中的坐标点进行计算
        /// </summary>
        /// <param name="pointList">已知的坐标系中的坐标</param>
        /// <param name="resultPointList">目标坐标系的坐标</param>
        public CalculateFourParamenter(List<PointModel> pointList, List<PointModel> resultPointList)
        {
            PointList = pointList;
            ResultPointList = resultPointList;

            Calculate();
        }
    }
}
