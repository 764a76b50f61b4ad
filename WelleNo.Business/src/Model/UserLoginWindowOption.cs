/*
 * Collects the login window settings in internal properties and exposes chainable methods, each of
 * which sets one group of settings and returns the same instance. The defaults provide a super
 * administrator, a title, welcome text, password encryption through SecurityHelper.SEncryptString
 * and account checks through LoginValidation.Validation, so a caller only needs to call the
 * methods for what it wants to change. As with UserIdentityOption, building an instance makes it
 * Current.
 */
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Utility.Common;
using System;
using System.IO;
using System.Windows.Media.Imaging;


namespace WelleNo.Business.Model
{
    /// <summary>
    /// 登录配置类
    /// </summary>
    public class UserLoginWindowOption
    {
        #region 内部属性
        /// <summary>
        /// 超级管理员用户名
        /// </summary>
        internal string SuperAdministratorNickName { get; set; } = "超级管理员";
        /// <summary>
        /// 超级管理员登录名
        /// </summary>
        internal string SuperAdministratorLoginName { get; set; } = "sys";
        /// <summary>
        /// 超级管理员登录密码
        /// </summary>
        internal string SuperAdministratorLoginPassword { get; set; } = "sys";
        /// <summary>
        /// LOGO图路径
        /// </summary>
        internal string LogoFile { get; set; }
        /// <summary>
        /// 登录窗体标题
        /// </summary>
        internal string Title { get; set; } = "登录";
        /// <summary>
        /// 是否显示用户欢迎信息
        /// </summary>
        internal bool ShowWelcome { get; set; } = true;//是否显示问候语
        /// <summary>
        /// 登录窗体额外按钮显示内容
        /// </summary>
        internal string ExtraButtonContent { get; set; }//额外按钮
        /// <summary>
        /// 登录口令的加密方式
        /// </summary>
        internal Func<string, string> PasswordEncryption { get; set; } = p => SecurityHelper.SEncryptString(p);//密码加密方式
        /// <summary>
        /// 登录验证方式
        /// </summary>
        internal Func<string, string, SysUserinfo> LoginValidation { get; set; } = WelleNo.Business.LoginValidation.Validation;//登录验证
        /// <summary>
        /// 登录窗体背景图（Windows）
        /// </summary>
        internal BitmapSource BitmapSource { get; set; }//设置背景图
        /// <summary>
        /// 窗体行为
        /// </summary>
        internal Action<UserloginPage> WindowAction { get; set; } 
        /// <summary>
        /// 额外按钮行为
        /// </summary>
        internal Action ExtraButtonClick { get; set; }//额外按钮事件
        /// <summary>
        /// 登录开始时行为
        /// </summary>
        internal Action LoginStart { get; set; }
        /// <summary>
        /// 登录完成时行为
        /// </summary>
        internal Action LoginCompleted { get; set; }
        /// <summary>
        /// 登录失败时的行为
        /// </summary>
        internal Action LoginFail { get; set; }//登录失败
        #endregion


        #region 公开方法
        /// <summary>
        /// 设置窗体的LOGO图文件和标题
        /// </summary>
        /// <param name="logoFile">logo图文件磁盘路径</param>
        /// <param name="title">标题</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UseLogoAndTitle(string logoFile, string title)
        {
            // Neither argument is checked, so a null or nonexistent logo path is accepted here.
            LogoFile = logoFile;
            Title = title;

            // Returning this lets calls chain, e.g. option.UseLogoAndTitle(file,
            // title).ShowWelcomeText(false).
            return this;
        }
        /// <summary>
        /// 设置超管理员的名称,账户和密 码
        /// </summary>
        /// <param name="nickName"> 显示的名称</param>
        /// <param name="loginName">账户</param>
        /// <param name="loginPassword">密码</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UseSuperAdministrator(string nickName, string loginName, string loginPassword)
        {
            // The checks run one at a time as each value is assigned. For example,
            // UseSuperAdministrator("Admin", null, "pw") replaces the nickname with "Admin" and
            // then throws ArgumentNullException for loginName, leaving the login name and password
            // as they were.
            SuperAdministratorNickName = nickName ?? throw new ArgumentNullException(nameof(nickName));
            SuperAdministratorLoginName = loginName ?? throw new ArgumentNullException(nameof(loginName));
            SuperAdministratorLoginPassword = loginPassword ?? throw new ArgumentNullException(nameof(loginPassword));
            return this;
        }
        /// <summary>
        /// 使用哪一个加密算法加密口令(传入一个委托对象)
        /// </summary>
        /// <param name="passwordFunc">使用哪一个加密算法加密口令</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UsePasswordEncryption(Func<string, string> passwordFunc)
        {
            // Null is rejected, so this method can never leave the encryption delegate empty.
            PasswordEncryption = passwordFunc ?? throw new ArgumentNullException(nameof(passwordFunc));
            return this;
        }
        /// <summary>
        ///  使用额外的按钮
        /// </summary>
        /// <param name="buttonContent">按钮上的文字</param>
        /// <param name="clickAction">按钮的响应事件方法</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UseExtraButton(string buttonContent, Action clickAction)
        {
            // The text is assigned before the action is checked, so a null clickAction throws
            // after ExtraButtonContent has already changed.
            ExtraButtonContent =buttonContent?? throw new ArgumentNullException(nameof(buttonContent));
            ExtraButtonClick = clickAction ?? throw new ArgumentNullException(nameof(clickAction));
            return this;
        }
        /// <summary>
        /// 在登录的三个阶段使用用户自定义的委托方法
        /// </summary>
        public UserLoginWindowOption UseLoginEvent(Action loginStart,Action loginCompleted,Action loginFail)
        {
            // No argument is checked, so passing null for any stage clears whatever action that
            // stage had.
            LoginCompleted = loginCompleted;
            LoginStart = loginStart;
            LoginFail = loginFail;
            return this;
        }
        /// <summary>
        /// 从一个文件里获取背景图
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UseBackgroundImage(string filePath)
        {
            // The file must exist. Otherwise FileNotFoundException is thrown with the text
            // "filePath" as its message, and the background stays unchanged.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(nameof(filePath));
            }
            // The Uri constructor needs an absolute path, so a relative path that passes
            // File.Exists still throws UriFormatException here.
            BitmapSource = new BitmapImage(new Uri(filePath));
            return this;
        }
        /// <summary>
        /// 使用一个位图对象作为背景图的源
        /// </summary>
        public UserLoginWindowOption UseBackgroundImage(BitmapSource bitmap)
        {
            // A null bitmap throws ArgumentNullException. The path overload instead reports a null
            // path as FileNotFoundException, because File.Exists returns false for null.
            BitmapSource = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
            return this;
        }
        /// <summary>
        /// 是否显示欢迎语文本
        /// </summary>
        /// <param name="show">是/或否</param>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption ShowWelcomeText(bool show)
        {
            ShowWelcome = show;
            return this;
        }
        /// <summary>
        /// 使用一个窗体行为
        /// </summary>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption SetLogonWindow(Action<UserloginPage> window)
        {
            // Null is accepted and clears any earlier window action.
            WindowAction = window;
            return this;
        }
        /// <summary>
        /// 使用自己的方法来验证登录账户的信息
        /// </summary>
        /// <returns>UserLoginWindowOption 存储login界面的配置项信息</returns>
        public UserLoginWindowOption UseLoginValidation(Func<string, string, SysUserinfo> validation)
        {
            // Unlike UsePasswordEncryption, this method accepts null, which replaces the default
            // validation.
            this.LoginValidation = validation;
            return this;
        }
        #endregion


        /// <summary>
        /// Each construction sets Current, so Current always returns the most recently built
        /// instance.
        /// </summary>
        internal UserLoginWindowOption() { Current = this; }

        /// <summary>
        /// The initializer builds the first instance, so Current is never null once the class is in
        /// use.
        /// </summary>
        internal static UserLoginWindowOption Current { get; private set; } = new UserLoginWindowOption();
    }
}
