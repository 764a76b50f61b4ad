namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 异常数据模型
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    class ExceptModel<T>
    {
        /// <summary>
        /// 比对源
        /// </summary>
        public T ItemA { get; set; }
        /// <summary>
        /// 比对对象
        /// </summary>
        public T ItemB { get; set; }
        /// <summary>
        /// 异常信息
        /// </summary>
        public string Info { get; set; }
    }
}
