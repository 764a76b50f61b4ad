/*
 * Holds one sample's coordinate check for binding: the layout and actual values for the abscissa
 * and ordinate, with their differences. Every property goes through SetProperty, which raises
 * PropertyChanged only when the value changes.
 */
using DevExpress.Mvvm;
using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 表示坐标检查结果
    /// </summary>
    public class CoordCheckResult : BindableBase
    {
        /// <summary>
        /// Identifies which sample the row belongs to. Nothing here checks its format or
        /// uniqueness.
        /// </summary>
        private string samplenumber;

        public string SampleNumber
        {
            get { return samplenumber; }
            set { SetProperty(ref samplenumber, value, () => SampleNumber); }
        }

        /// <summary>
        /// The layout and actual values are strings while the differences are decimals. Whoever
        /// fills this class must parse the strings and compute each difference itself.
        /// </summary>
        private string abscissaLayoutPoint;

        /// <summary>
        /// 经度的布设值
        /// </summary>
        public string AbscissaLayoutPoint
        {
            get { return abscissaLayoutPoint; }
            set { SetProperty(ref abscissaLayoutPoint, value, () => AbscissaLayoutPoint); }
        }

        private string abscissaActualPoint;

        /// <summary>
        /// 经度的实测值
        /// </summary>
        public string AbscissaActualPoint
        {
            get { return abscissaActualPoint; }
            set { SetProperty(ref abscissaActualPoint, value, () => AbscissaActualPoint); }
        }

        /// <summary>
        /// This value is stored, not derived. Changing AbscissaLayoutPoint or AbscissaActualPoint
        /// leaves it as it was, and it stays 0 until set.
        /// </summary>
        private decimal abscissaDifference;

        /// <summary>
        /// 经度上两个值的差
        /// </summary>
        public decimal AbscissaDifference
        {
            get { return abscissaDifference; }
            set { SetProperty(ref abscissaDifference, value, () => AbscissaDifference); }
        }

        private string ordinateLayoutPoint;

        /// <summary>
        /// 纬度的布设值
        /// </summary>
        public string OrdinateLayoutPoint
        {
            get { return ordinateLayoutPoint; }
            set { SetProperty(ref ordinateLayoutPoint, value, () => OrdinateLayoutPoint); }
        }

        private string ordinateActualPoint;

        /// <summary>
        /// 纬度的实测值
        /// </summary>
        public string OrdinateActualPoint
        {
            get { return ordinateActualPoint; }
            set { SetProperty(ref ordinateActualPoint, value, () => OrdinateActualPoint); }
        }

        /// <summary>
        /// Like AbscissaDifference, this is set independently of the two ordinate strings and stays
        /// 0 until assigned.
        /// </summary>
        private decimal ordinateDifference;

        /// <summary>
        /// 纬度上两个值的差
        /// </summary>
        public decimal OrdinateDifference
        {
            get { return ordinateDifference; }
            set { SetProperty(ref ordinateDifference, value, () => OrdinateDifference); }
        }
    }
}
