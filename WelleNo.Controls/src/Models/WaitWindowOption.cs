/*
 * Holds the wait window's settings: image path and size, animation duration, easing and topmost
 * flags. Each construction stores the new instance in the static Current, so internal code reads
 * the most recently created options.
 */
using System;
using System.IO;
using System.Windows;

namespace WelleNo.Controls.Models
{
    public class WaitWindowOption
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImageFile { get; set; }

        /// <summary>
        /// 图片大小
        /// </summary>
        public Size ImageSize { get; set; } = new Size(120, 120);

        internal bool IsGifImageFormat
        {
            get
            {
                // The extension is compared case-insensitively, so "load.GIF" counts as a GIF.
                return Path.GetExtension(this.ImageFile).EndsWith(".gif", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 动画时长
        /// </summary>
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// 是否启用动画平滑函数效果
        /// </summary>
        public bool IsEasingFunctionEnabled { get; set; } = true;

        /// <summary>
        /// 是否启用置顶功能
        /// </summary>
        public bool IsTopmostEnabled { get; set; }

        internal static WaitWindowOption Current { get; private set; }

        internal WaitWindowOption()
        {
            Current = this;
        }
    }
}
