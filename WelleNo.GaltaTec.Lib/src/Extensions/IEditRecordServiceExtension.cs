/*
 * Lets callers record a field edit by passing an entity object, or its Type, instead of a table
 * name; the name is resolved and the string-based Add does the recording.
 */
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Aop;
using System;
using System.Reflection;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class IEditRecordServiceExtension
    {
        public static bool Add(this IEditRecordService service, object data, string tableDataId, string tableField,
            object? oldValue, object? newValue, string changeUserName)
        {
            // A Type argument is used as is; any other object supplies its runtime type.
            var type = data as Type ?? data.GetType();
            var tableNameAttr = type.GetCustomAttribute<SystemLogInfoAttribute>();
            // SystemLogInfoAttribute.Info takes precedence. Without the attribute the CLR type
            // name is used, for example "Sample" for a class named Sample.
            var tableName = tableNameAttr?.Info ?? type.Name;
            return service.Add(tableName, tableDataId, tableField, oldValue, newValue, changeUserName);
        }
    }
}
