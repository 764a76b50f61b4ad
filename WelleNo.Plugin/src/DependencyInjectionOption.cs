namespace WelleNo.Plugin
{
    /// <summary>
    /// 依赖注入配置
    /// </summary>
    public class DependencyInjectionOption
    {
        /// <summary>
        /// Only Current exists. All injection switches apply to every container resolution in the
        /// process.
        /// </summary>
        DependencyInjectionOption()
        {
        }
        internal static DependencyInjectionOption Current { get; } = new DependencyInjectionOption();

        /// <summary>
        /// 创建实例失败时是否抛出异常
        /// </summary>
        public bool ThrowExceptionIfCreateInstanceFailed { get; set; }

        /// <summary>
        /// 是否开启属性注入
        /// </summary>
        public bool IsPropertyInjectionEnabled { get; set; }

        /// <summary>
        /// 是否开启字段注入
        /// </summary>
        public bool IsFieldInjectionEnabled { get; set; }

        /// <summary>
        /// 是否开启非公开的成员内容注入
        /// </summary>
        public bool IsNotPublicMemberInjectionEnabled { get; set; } = false;

        /// <summary>
        /// 当成员内容注入失败时是否抛出异常
        /// </summary>
        public bool ThrowExceptionIfMemberInjectionFailed { get; set; } = false;

        /// <summary>
        /// 当出现循环注入时是否抛出异常
        /// </summary>
        public bool ThrowExceptionIfLoopInjection { get; set; } = false;

        /// <summary>
        /// 成员已有实例时是否覆盖注入
        /// </summary>
        public bool IsOverrideInjectionIfMemberInstanceExists { get; set; } = false;
    }
}
