/*
 * Stops a call before it runs when an argument fails data validation. Intercept walks the
 * arguments. An EntityBase whose class carries DataValidationEnabled is validated itself, and any
 * IEnumerable argument has each of its items validated when that item's class carries the
 * attribute. The first failure shows one error message and returns without calling Proceed, so the
 * target method does not run. If every check passes, or there are no arguments, the call proceeds.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace WelleNo.GaltaTec.Lib.Aop
{
    /// <summary>
    /// 数据验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DataValidationAttribute : Interceptor
    {
        public override void Intercept(IInvocation invocation)
        {
            // With no arguments there is nothing to check, so the call goes straight through.
            if (invocation.Arguments == null || invocation.Arguments.Length == 0)
            {
                invocation.Proceed();
                return;
            }
            foreach (var arg in invocation.Arguments)
            {
                // A string is also IEnumerable, so a string argument enters here; its chars carry
                // no attribute, so they are not validated.
                if (NeedDataValidate(arg) || arg is IEnumerable)
                {
                    if (arg is EntityBase)
                    {                
                        // Returning here skips Proceed, so the intercepted method is not invoked
                        // for this call.
                        if (!Validate(arg))
                            return;
                    }
                    // Collections are checked item by item, for items whose type carries
                    // DataValidationEnabled.
                    if (arg is IEnumerable)
                    {
                        foreach (var item in (IEnumerable)arg)
                        {
                            if (NeedDataValidate(item))
                            {
                                if (!Validate(item))
                                    return;
                            }
                        }
                    }
                
                }
            }
            invocation.Proceed();
        }
        /// <summary>
        /// The attribute is looked up on the runtime type and is declared Inherited, so subclasses
        /// of a marked class are validated too.
        /// </summary>
        private bool NeedDataValidate(object obj)
        {
            // A null argument needs no validation.
            return obj != null && obj.GetType().GetCustomAttribute<DataValidationEnabledAttribute>() != null;
        }

        private bool Validate(object item)
        {
            // DataValidationUtility reports the outcome through IsValid and an Errors list of
            // messages.
            var result = DataValidationUtility.Validate(item);
            if (!result.IsValid)
            {
                var _logAttribute = item.GetType().GetCustomAttribute<SystemLogInfoAttribute>(); ;
                // The entity's SystemLogInfo text, when present, prefixes the message with a
                // full-width colon; without that attribute the prefix is empty.
                string info = _logAttribute?.Info ?? "";
                // Errors are joined with '、', so two errors "A" and "B" become "A、B", and the
                // result is inserted into the localized format string stored under the
                // InStorageDataValidationCombineString key.
                MessageService.ShowError($"{(info.Length!=0?info+"：":"")}{string.Format(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("InStorageDataValidationCombineString"), result.Errors.Aggregate((x, y) => x + "、" + y))}");
                return false;
            }
            return true;
        }
    }
}
