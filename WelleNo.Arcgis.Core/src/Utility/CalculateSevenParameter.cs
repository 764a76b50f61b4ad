using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// 七参数计算结果
    /// </summary>
    public class CalculateSevenParameter
    {
        /// <summary>
        /// X坐标平移参数
        /// </summary>
        public double DX { get; set; }

        /// <summary>
        /// Y坐标平移参数
        /// </summary>
        public double DY { get; set; }

        /// <summary>
        /// Z坐标平移参数
        /// </summary>
        public double DZ { get; set; }

        /// <summary>
        /// X微小旋转系数
        /// </summary>
        public double Rx { get; set; }

        /// <summary>
        /// Y微小旋转系数
        /// </summary>
        public double Ry { get; set; }

        /// <summary>
        /// Z微小旋转系数
        /// </summary>
        public double Rz { get; set; }

        /// <summary>
        /// 尺度变化系数
        /// </summary>
        public double M { get; set; }

        /// <summary>
        /// 7参数构造方法
        /// </summary>
        /// <param name="para">顺序为 DX + DY + DZ + Rx + Ry + Rz + M</param>
        public CalculateSevenParameter(List<string> para)
        {
            this.DX = Convert.ToDouble(para[0].Trim());
            this.DY = Convert.ToDouble(para[1].Trim());
            this.DZ = Convert.ToDouble(para[2].Trim());
            this.Rx = Convert.ToDouble(para[3].Trim());
            this.Ry = Convert.ToDouble(para[4].Trim());
            this.Rz = Convert.ToDouble(para[5].Trim());
            this.M = Convert.ToDouble(para[6].Trim());
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="wx"></param>
        /// <param name="wy"></param>
        /// <param name="wz"></param>
        /// <param name="m"></param>
        public CalculateSevenParameter(double x, double y, double z, double wx, double wy, double wz, double m)
        {
            this.DX = x;
            this.DY = y;
            this.DZ = z;
            this.Rx = wx;
            this.Ry = wy;
            this.Rz = wz;
            this.M = m;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="pointList">原坐标系中的点</param>
        /// <param name="resultPointList">新坐标系中的点</param>
        public CalculateSevenParameter(List<PointModel> pointList, List<PointModel> resultPointList)
        {
            // The constructor runs the fit on copies of both lists, and afterwards the copies are emptied.
            PointList = new List<PointModel>(pointList);
            ResultPointList = new List<PointModel>(resultPointList);
            Calculate();
        }

        /// <summary>
        /// 原坐标系点
        /// </summary>
        public List<PointModel> PointList { get; set; }

        /// <summary>
        /// 目的坐标系点
        /// </summary>
        public List<PointModel> ResultPointList { get; set; }

        /// <summary>
        /// 计算七参数
        /// </summary>
        private void Calculate()
        {
            //例如有三对同名点{X0，Y0，H0}～{X，Y，H}

            // X   -X0   1  0  0  X0  0 -H0  Y0         DX 
            // Y - Y0 =  0  1  0  Y0 H0 0   -X0   1 + M DY 
            // H   -H0   0  0  1  H0 -Y0 X0        X    DZ    + 乘X + V = 0;
            //                                    Y    Rx
            //                                    Z    Ry
            //                                         Rz

            //组建矩阵
            MatrixBuilder<double> mat = Matrix<double>.Build;
            Matrix<double> x = mat.Dense(7, 1);//xyz转换值矩阵
            Matrix<double> a = mat.Dense(PointList.Count * 3, 7, 0);//a计算矩阵
            Matrix<double> v = mat.Dense(PointList.Count * 3, 1, 0);//转换值矩阵
            // Each point adds three rows, so the seven unknowns need at least three pairs, and
            // they must not lie on one line.
            for (int i = 0; i < PointList.Count; i++)
            {
                a[i * 3, 0] = 1;
                a[i * 3, 3] = PointList[i].X;
                a[i * 3, 5] = -PointList[i].H;
                a[i * 3, 6] = PointList[i].Y;

                a[i * 3 + 1, 1] = 1;
                a[i * 3 + 1, 3] = PointList[i].Y;
                a[i * 3 + 1, 4] = PointList[i].H;
                a[i * 3 + 1, 6] = -PointList[i].X;

                a[i * 3 + 2, 2] = 1;
                a[i * 3 + 2, 3] = PointList[i].H;
                a[i * 3 + 2, 4] = -PointList[i].Y;
                a[i * 3 + 2, 5] = PointList[i].X;
            }
            //计算差量矩阵
            for (int i = 0; i < ResultPointList.Count; i++)
            {
                // Pairs are matched by index, so both lists must hold the same points, in the same
                // order, with the same count.
                v[i * 3, 0] = ResultPointList[i].X - PointList[i].X;
                v[i * 3 + 1, 0] = ResultPointList[i].Y - PointList[i].Y;
                v[i * 3 + 2, 0] = ResultPointList[i].H - PointList[i].H;
            }
            //求解坐标变换参数x 注意右乘与左乘，一定要乘到正确的位置上
            //X=(AT*A)-1 * AT * v;
            x = (a.Transpose() * a).Inverse() * a.Transpose() * v;
            //读取需要的计算结果
            this.DX = x[0, 0];
            this.DY = x[1, 0];
            this.DZ = x[2, 0];
            // M is unknown 3 and the rotations are unknowns 4 to 6, matching the column layout of
            // the design matrix.
            this.M = x[3, 0];
            this.Rx = x[4, 0];
            this.Ry = x[5, 0];
            this.Rz = x[6, 0];

            // Clearing acts on the copies made in the constructor, so the caller's lists stay intact.
            this.PointList.Clear();
            this.ResultPointList.Clear();
        }
    }
}
