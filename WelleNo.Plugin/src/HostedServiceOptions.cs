namespace WelleNo.Plugin
{
    using System;
    using System.Threading;

    /// <summary>
    /// 托管服务配置
    /// </summary>
    public class HostedServiceOptions
    {
        internal HostedServiceOptions()
        {
        }

        /// <summary>
        /// 线程套间
        /// </summary>
        public ApartmentState ApartmentState { get; set; } = ApartmentState.MTA;

        /// <summary>
        /// 函数
        /// </summary>
        public Action Service { get; set; }
    }
}
