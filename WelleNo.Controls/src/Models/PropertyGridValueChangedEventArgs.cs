using System;

namespace WelleNo.Controls.Models
{
    public enum PropertyGridControlType
    {
        /// <summary>
        /// 默认类型，根据数据类型自动识别
        /// </summary>
        Default,
        /// <summary>
        /// CheckBox控件
        /// </summary>
        CheckBox,
        /// <summary>
        /// 单选下拉列表
        /// </summary>
        SingleSelectComboBox,
        /// <summary>
        /// 多选下拉列表
        /// </summary>
        MultiSelectCombobox,
        /// <summary>
        /// 单文件路径选择控件
        /// </summary>
        SingleFilePathSelector,
        /// <summary>
        /// 单文件夹路径选择控件
        /// </summary>
        SingleFolderPathSelector,
        /// <summary>
        /// 多文件路径选择控件
        /// </summary>
        MultiFilePathSelector,
        /// <summary>
        /// 多文件夹路径选择控件
        /// </summary>
        MultiFolderPathSelector,
        /// <summary>
        /// 数字微调器
        /// </summary>
        SpinEdit,
        /// <summary>
        /// 颜色取色器
        /// </summary>
        PopupColorEdit,
        /// <summary>
        /// 文本框
        /// </summary>
        TextBox,
        /// <summary>
        /// 受限日期编辑器
        /// </summary>
        DateEdit,
        /// <summary>
        /// 密码框
        /// </summary>
        PasswordBox,
        /// <summary>
        /// 字体编辑器
        /// </summary>
        FontEdit,
    }

    /// <summary>
    /// Raised after an edit and before the value is assigned to the model.
    /// </summary>
    public class PropertyGridValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the grid sets the identifying fields; handlers read them.
        /// </summary>
        public object Model { get; internal set; }

        public string PropertyName { get; internal set; }

        public object OldValue { get; internal set; }

        /// <summary>
        /// Settable so a handler can replace the value that gets assigned.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// 是否取消赋值（撤销）
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Only the grid creates these arguments.
        /// </summary>
        internal PropertyGridValueChangedEventArgs()
        {

        }
    }
}
