/*
 * Raises a change notification after a property setter runs. Once the setter has proceeded, a
 * method named set_X is mapped to property X on the proxy's type. A RaisePropertyChanged(string)
 * method of any visibility on that type is then invoked with that name.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace WelleNo.Plugin.Aspect.Attributes
{
    /// <summary>
    /// 声明属性变更通知，在set方法执行后调用RaisePropertyChanged
    /// </summary>
    [Obsolete("使用[PropertyChanged.AddINotifyPropertyChangedInterface]特性代替（安装\"PropertyChanged.Fody\"nuget包）")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RaisePropertyChangedAttribute : Interceptor
    {
        public bool IsOutputLog { get; set; }


        public override void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
            var methodName = invocation.MethodInvocationTarget.Name;
            var proxy=invocation.Proxy;
            // Getters and other methods pass through without notification.
            if (methodName.StartsWith("set_"))
            {
                // Strips the four-character prefix, e.g. set_Title yields "Title".
                var propertyName=methodName.Substring(4);
                var proxyType =proxy.GetType();
                var propertyInfo=proxyType.GetProperty(propertyName);
                if (propertyInfo!=null)
                {
                    var methodInfo=proxyType.GetMethod("RaisePropertyChanged", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,null, new Type[] {typeof(string) },null);
                    // A type lacking the method gets no notification and no error; the failure
                    // shows only when IsOutputLog is set.
                    methodInfo?.Invoke(proxy, new object[] { propertyName });
                    if (IsOutputLog)
                    {
                        var logText = methodInfo==null ? $"[AOP][数据绑定变更通知][错误] 无法在类型{proxy}中找到RaisePropertyChanged(string)方法，请检查是否继承了BinableBase或ViewModelBase类" :
                            $"[AOP][数据绑定变更通知][成功] 数据源{proxy} 属性{propertyName}";
                        Log(logText);
                    }
                }
            }
        }
    }
}
