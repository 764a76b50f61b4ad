/*
 * Checks a model's own public reference-type properties and reports the ones left empty, under
 * their Excel header names. Validate walks the properties declared directly on the runtime type
 * and collects a display name for each failure. GetProprtyNickName picks that name from the
 * dynamic header key, the static header or the property name. The result is valid only when
 * nothing was collected.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using WelleNo.GaltaTec.Lib.Models;
using WelleNo.Document.Attributes.Excel;

using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 数据验证工具
    /// </summary>
    static class DataValidationUtility
    {
        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="model"></param>
        /// <returns>验证结果</returns>
        public static ValidateResult Validate(object model)
        {
            // A null model is invalid and carries no property names.
            if (model == null)
                return new ValidateResult(false);
            var result = new List<string>();
            // DeclaredOnly skips inherited properties, so base-class members are never checked.
            foreach (var prop in model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Value types, Nullable<T> included, are never reported, whatever their value.
                if (!prop.PropertyType.IsValueType)
                {
                    // AllowEmpty only affects strings; other reference properties are still
                    // reported when null.
                    var allowEmpty = prop.GetCustomAttribute<AllowEmptyAttribute>() != null;
                    {
                        var value = prop.GetValue(model);
                        // A string fails when null or "", but whitespace-only text passes.
                        if (prop.PropertyType == typeof(string))
                        {
                            if (string.IsNullOrEmpty(value as string) && !allowEmpty)
                                result.Add(GetProprtyNickName(prop));
                        }
                        else
                        {
                            if (value == null)
                                result.Add(GetProprtyNickName(prop));
                        }
                    }

                }
            }
            // The model is valid only with no failures; e.g. one null required string gives false
            // plus its one header name.
            return new ValidateResult(result.Count == 0, result);
        }

        /// <summary>
        /// The localized dynamic header wins over a static ExcelHeader. If either gives null, the
        /// property's own name is used.
        /// </summary>
        private static string GetProprtyNickName(PropertyInfo propertyInfo)
        {
            var result = default(string);
            var dynamicHeaderAttribute = propertyInfo.GetCustomAttribute<ExcelDynamicHeaderAttribute>();
            //动态表头属性
            if (dynamicHeaderAttribute != null)
                result = AppHost.Current.PluginProvider.Get<ILocalization>().GetString(dynamicHeaderAttribute.Key);
            else
                result = propertyInfo.GetCustomAttribute<ExcelHeaderAttribute>()?.Header;
            return result ?? propertyInfo.Name;
        }
    }
}
