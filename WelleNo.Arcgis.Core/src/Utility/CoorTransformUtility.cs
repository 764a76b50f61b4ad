using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;

namespace WelleNo.Arcgis.Core.Utility
{
    /// <summary>
    /// Entry points for the transforms. Each call builds a fresh helper and parses the string
    /// parameters again, so converting point by point repeats the parsing.
    /// </summary>
    public class CoorTransformUtility
    {
        #region 七参数法 坐标转换
        /// <summary>
        /// 使用七参数法对点进行坐标转换
        /// </summary>
        /// <param name="oldPoint">需要转换的点</param>
        /// <param name="targetSpatialReference">目标参考系</param>
        /// <param name="para">七参数</param>
        /// <returns></returns>
        public static IPoint GetPointSevenParaTrans(IPoint oldPoint, ISpatialReference targetSpatialReference, List<string> para, EllipsoidsInfo initialInfo, EllipsoidsInfo targetInfo)
        {
            SevenParaHelper sevenParaHelper = new SevenParaHelper(para, initialInfo, targetInfo);
            return sevenParaHelper.PointPrj(oldPoint, targetSpatialReference);
        }

        /// <summary>
        /// 使用七参数法对坐标点进行坐标转换
        /// </summary>
        /// <param name="oldPoint">需要转换的坐标点</param>
        /// <param name="para">七参数</param>
        /// <returns></returns>
        public static PointModel GetPointSevenParaTrans(PointModel oldPoint, List<string> para, EllipsoidsInfo initialInfo, EllipsoidsInfo targetInfo)
        {
            SevenParaHelper sevenParaHelper = new SevenParaHelper(para, initialInfo, targetInfo);
            return sevenParaHelper.Transform(oldPoint);
        }

        /// <summary>
        /// 计算七参数
        /// </summary>
        /// <param name="initialPoints">初始点对</param>
        /// <param name="resultPoints">转换后的点对</param>
        /// <returns></returns>
        public static CalculateSevenParameter GetSevenPara(List<PointModel> initialPoints, List<PointModel> resultPoints)
        {
            // The constructor runs the least-squares fit at once on copies of both lists, so the
            // caller's lists come back intact.
            return new CalculateSevenParameter(initialPoints, resultPoints);
        }
        #endregion

        #region 坐标转换(四参数法)
        /// <summary>
        /// 坐标转换(四参数法)
        /// </summary>
        /// <param name="oldPoint">需要转换的坐标点</param>
        /// <param name="targetSpatialReference">目标坐标系</param>
        /// <param name="para">四参数参数</param>
        /// <returns></returns>
        public static IPoint GetPointFourParaTrans(IPoint oldPoint, ISpatialReference targetSpatialReference, List<string> para)
        {
            FourParaHelper fourParaHelper = new FourParaHelper(para);
            return fourParaHelper.PointPrj(oldPoint, targetSpatialReference);
        }

        /// <summary>
        /// 转换坐标(四参数法)
        /// </summary>
        /// <param name="oldPoint">点</param>
        /// <param name="para">四参数参数</param>
        /// <returns></returns>
        public static PointModel GetPointFourParaTrans(PointModel oldPoint, List<string> para)
        {
            // Applies the same X and Y formulas as the IPoint overload.
            FourParaHelper fourParaHelper = new FourParaHelper(para);
            return fourParaHelper.TransformCoord(oldPoint);
        }

        /// <summary>
        /// 计算四参数
        /// </summary>
        /// <param name="initialPoints">初始点对</param>
        /// <param name="resultPoints">转换后的点对</param>
        /// <returns></returns>
        public static CalculateFourParamenter GetFourPara(List<PointModel> initialPoints, List<PointModel> resultPoints)
        {
            // The fit runs in the constructor and needs at least two point pairs. The lists are
            // left intact.
            return new CalculateFourParamenter(initialPoints, resultPoints);
        }
        #endregion

        #region 坐标系
        /// <summary>
        /// 通过wkid获取地理坐标系统
        /// </summary>
        /// <param name="wkid"></param>
        /// <returns></returns>
        public static ISpatialReference GetSpatialReferenceByWkid(int wkid)
        {
            //空间坐标环境类
            ISpatialReferenceFactory pSpatialEnv = new SpatialReferenceEnvironmentClass() as ISpatialReferenceFactory;
            //生成坐标系统
            ISpatialReference pSpatial = pSpatialEnv.CreateGeographicCoordinateSystem(wkid);
            // CreateGeographicCoordinateSystem accepts only geographic codes, so the wkid must
            // name a geographic system.
            return pSpatial;
        }

        /// <summary>
        /// 通过prj文件获取坐标系统
        /// </summary>
        /// <param name="prjpath"></param>
        /// <returns></returns>
        public static ISpatialReference GetSpatialReferenceByFile(string prjpath)
        {
            //空间坐标环境类
            ISpatialReferenceFactory pSpatialEnv = new SpatialReferenceEnvironmentClass() as ISpatialReferenceFactory;
            //生成坐标系统
            ISpatialReference pSpatial = pSpatialEnv.CreateESRISpatialReferenceFromPRJFile(prjpath);
            return pSpatial;
        }
        #endregion
    }
}
