/*
 * Runs the intercepted member and swallows exceptions whose type is TryCatchType or derives from
 * it, logging type, message and stack trace; any other exception is thrown on.
 */
using System;

namespace WelleNo.Plugin.Aspect.Attributes
{
    /// <summary>
    /// 异常特性，AOP，处理被注释方法的异常，达到autoFac的异常过滤效果（该方法是同的，经过事务测试，必须放在AOP层捕获异常）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class TryCatchAttribute : Interceptor
    {
        /// <summary>
        /// Defaults to Exception, so every exception is caught.
        /// </summary>
        public TryCatchAttribute() : this(typeof(Exception))
        {

        }
        public TryCatchAttribute(Type exceptionType)
        {
            TryCatchType=exceptionType;
        }
        public Type TryCatchType { get; }
        /// <summary>
        /// 1.该方法不适用与注册Action<typeparamref name="T"/>
        /// </summary>
        /// <param name="invocation"></param>
        public override void Intercept(IInvocation invocation)
        {
         
            try
            {
                invocation.Proceed();
            }
            catch (Exception ex)
            {
                if (!TryCatchType.IsAssignableFrom(ex.GetType()))
                {
                    throw ex;
                }
                // A swallowed exception leaves ReturnValue as this interceptor found it, since
                // nothing here sets it.
                Log($"[AOP]捕获异常：{ex.GetType()} ] 信息：{ex.Message} 堆栈：\\r\\n{ex.StackTrace}");
            }
        }
    }
}
