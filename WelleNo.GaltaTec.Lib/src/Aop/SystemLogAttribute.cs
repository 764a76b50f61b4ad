/*
 * Writes a system log entry after a service call has finished. Intercept first runs the target,
 * then looks for an IService<T> interface on the target type. It uses T's SystemLogInfo text, or
 * T's name, as the log text. The operation is picked from the method name, tested for Add, Get,
 * Update and Delete in that order. A record count is appended, taken from the first argument or,
 * for Get, from the return value. Any exception in this logging is swallowed, so the caller still
 * gets the target's result.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Business.Service;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect;
using WelleNo.GaltaTec.Lib.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelleNo.GaltaTec.Lib.Aop
{
    /// <summary>
    /// 系统日志处理
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class SystemLogAttribute : Interceptor
    {
        public override void Intercept(IInvocation invocation)
        {
            // Proceed comes first so that ReturnValue is filled in before the Get branch reads it.
            invocation.Proceed();
            try
            {
                var entType = invocation.TargetType.GetInterfaces().FirstOrDefault(p => p.IsGenericType && typeof(IService<>).IsAssignableFrom(p.GetGenericTypeDefinition()));
                if (entType != null)
                {
                    var ent = entType.GetGenericArguments()[0];
                    var _logAttribute = ent.GetCustomAttribute<SystemLogInfoAttribute>();
                    string logInfo = _logAttribute?.Info ?? ent.Name;
                    string Operation = "";
                    // These are substring tests, so a name containing both Add and Get counts as
                    // Add because Add is tested first; a name matching none of the four is still
                    // logged, with an empty operation.
                    if (invocation.MethodInvocationTarget.Name.Contains("Add"))
                    {
                        Operation = "插入数据";
                        logInfo += GetArgString(invocation.Arguments.FirstOrDefault());
                    }
                    else if (invocation.MethodInvocationTarget.Name.Contains("Get"))
                    {
                        //字典值不输出为日志，不然日志的增删改查方法就会被刷掉
                        if (invocation.ReturnValue?.GetType().FullName.Contains("DataDictionary") == true)
                        {
                            return;
                        }
                        Operation = "获取数据";

                        logInfo += GetArgString(invocation.ReturnValue);
                    }
                    else if (invocation.MethodInvocationTarget.Name.Contains("Update"))
                    {
                        Operation = "更新数据";
                        logInfo += GetArgString(invocation.Arguments.FirstOrDefault());
                    }
                    else if (invocation.MethodInvocationTarget.Name.Contains("Delete"))
                    {
                        Operation = "删除数据";
                        logInfo += GetArgString(invocation.Arguments.FirstOrDefault());
                    }
                    SystemLogService.SaveLog(logInfo, Operation);
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Returns "1条" for a single entity and the element count for a sequence of reference-type
        /// items. Anything else yields null, which adds nothing when concatenated to the log text.
        /// </summary>
        private string GetArgString(object obj)
        {
            if (obj is EntityBase)
            {
                return $"1条";
            }
            if (obj is IEnumerable<object> datas)
            {
                return $"{datas.Count()}条";
            }
            return null;
        }
    }
}
