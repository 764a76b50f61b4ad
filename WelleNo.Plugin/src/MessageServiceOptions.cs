/*
 * Display settings for notification messages, read through the shared Current instance: a null
 * primary button background leaves the color unset, and topmost window, borders and centered title
 * all start enabled.
 */
namespace WelleNo.Plugin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 通知消息参数    
    /// </summary>
    public class MessageServiceOptions
    {
        public Color? PrimeryButtonBackground { get; set; } = null;

        public bool IsWindowOnTopEnabled { get; set; } = true;

        public bool ShowContentBorder { get; set; } = true;

        public bool ShowWindowBorder { get; set; } = true;

        public bool IsTitleHorizontalCenter { get; set; } = true;

        internal MessageServiceOptions()
        {
        }

        internal static MessageServiceOptions Current { get; } = new MessageServiceOptions();
    }
}
