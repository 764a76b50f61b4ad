/*
 * Holds how the UI reacts to a missing permission: whether to hide the element, whether to show a
 * message, and the text of that message.
 */
namespace WelleNo.Business.Model
{
    /// <summary>
    /// 用户验证配置类
    /// </summary>
    public class UserIdentityOption
    {
        /// <summary>
        /// 隐藏一个窗体元素，如果用户没有相应的操作权限
        /// </summary>
        public bool HideElementIfNotAuthorized { get; set; } = true;
        /// <summary>
        /// 是否显示没有操作权限的消息
        /// </summary>
        public bool ShowMessageBoxIfNotAuthorized { get; set; } = true;
        /// <summary>
        /// 没有操作权限时的提示消息
        /// </summary>
        public string Authorizeinfo { get; set; } = "用户没有权限";


        /// <summary>
        /// Every new instance makes itself Current, so the most recently built instance is the one
        /// in use.
        /// </summary>
        internal UserIdentityOption() { Current = this; }

        internal static UserIdentityOption Current { get; private set; }  = new UserIdentityOption();
    }
}
