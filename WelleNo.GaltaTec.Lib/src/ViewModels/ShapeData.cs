/*
 * Holds one sample record's values as plain auto-properties, so setting them raises no
 * BindableBase PropertyChanged notification.
 */
using DevExpress.Mvvm;
using System.Threading.Tasks;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 信息类
    /// </summary>
    class ShapeData : BindableBase
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Oid { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string Smaple_id { get; set; }
        public string SampleTeam { get; set; }
        public string SampleStatus { get; set; }
        /// <summary>
        /// Inside this class, the simple name Task means this string property, not the
        /// System.Threading.Tasks type imported above.
        /// </summary>
        public string Task { get; set; }
        public string SampTime { get; set; }
    }
}
