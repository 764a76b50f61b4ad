/*
 * Attribute that gives an entity class a display name, used as log text by SystemLogAttribute and
 * as an error prefix by DataValidationAttribute.
 */
using System;

namespace WelleNo.GaltaTec.Lib.Aop
{
    /// <summary>
    /// 系统日志表中Operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    class SystemLogInfoAttribute : Attribute
    {
        public string Info { get; }//中文名

        public SystemLogInfoAttribute(string info)
        {
            this.Info = info;
        }
    }
}
