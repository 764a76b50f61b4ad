/*
 * Attribute that links a UI class to a layout ControlItem by Id, Description and Tag. It can
 * appear once per class and is not inherited, so a subclass must declare its own.
 */
using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 标记界面类对应的控件项（与布局配置中ControlItem的Id、Description、Tag对应）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ControlItemAttribute : Attribute
    {
        public ControlItemAttribute(string id, string description, string tag)
        {
            Id = id;
            Description = description;
            Tag = tag;
        }

        /// <summary>
        /// 控件项Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// 附加信息
        /// </summary>
        public string Tag { get; }
    }
}
