using System;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 数据验证特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    class DataValidationEnabledAttribute : Attribute
    {

    }
}
