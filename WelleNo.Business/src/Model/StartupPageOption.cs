using System;

namespace WelleNo.Business.Model
{
    /// <summary>
    /// 启动页配置类
    /// </summary>
    public class StartupPageOption
    {
        /// <summary>
        ///  允许窗体置顶
        /// </summary>
        public bool IsWindowOnTopEnabled { get; set; } = true;
        /// <summary>
        /// 始终窗体剧屏幕居中
        /// </summary>
        public bool IsCenterOnScreen { get; set; } = true;
        /// <summary>
        ///  窗体延时消失
        /// </summary>
        public TimeSpan CloseDelay { get; set; } = TimeSpan.FromMilliseconds(800);

        /// <summary>
        /// The constructor is internal, so outside code cannot create its own instance and only
        /// gets one from inside this assembly.
        /// </summary>
        internal StartupPageOption() { }
        /// <summary>
        ///  是否显示任务栏中的图标
        /// </summary>
        public bool ShowIconInTaskbar { get; set; } = false;
        /// <summary>
        ///  是否显示窗体边框
        /// </summary>
        public bool ShowWindowBorder { get; set; } = false;
        /// <summary>
        /// 窗体背景是否透明
        /// </summary>
        public bool IsTransparentBackground { get; set; } = false;

    }
}
