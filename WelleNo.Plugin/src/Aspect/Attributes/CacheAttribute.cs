/*
 * Memoizes the return value of an intercepted method for Expire milliseconds, keyed only by the
 * method's MethodInfo. Intercept lets void methods run untouched. For other methods it looks the
 * method up in CacheList and hands back the stored value while it is still fresh. Otherwise it
 * runs the method and stores the new ReturnValue with the current time.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace WelleNo.Plugin.Aspect.Attributes
{
    /// <summary>
    /// 数据缓存特性，AOP.将方法的返回值存入内存，并在指定时间内返回缓存的数据
    /// <br/>使用场景：经常改变且不想重复执行且实时性不强的场合使用
    /// <br/>建议：该特性与MvvmExpressiono.Aop 中的方法缓存机制冲
    /// <para>注意：使用该特性缓存方法时，必须缓存该方法的所有参数够不同（目前暂不支持根据不同参数缓存）</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class CacheAttribute : Interceptor
    {
        /// <summary>
        /// Lifetime of an entry in milliseconds; at the default 0 the freshness check fails for any
        /// entry recorded earlier, so each call runs the method.
        /// </summary>
        public int Expire { get; set; }

        public override void Intercept(IInvocation invocation)
        {
            //没有返回值的方法不用缓存
            if (invocation.MethodInvocationTarget.ReturnType==typeof(void))
            {
                invocation.Proceed();
            }
            else
            {
                if (CacheList.TryGetValue(invocation.MethodInvocationTarget,out CacheEntity cacheEntity))
                {
                    // The expiry must be strictly later than now: an entry recorded at
                    // 10:00:00.000 with Expire 5000 serves calls until just before 10:00:05.000.
                    if (cacheEntity.RecordTime.AddMilliseconds(Expire) > DateTime.Now)
                    {
                        invocation.ReturnValue=cacheEntity.Data;
                        Log($"[AOP][数据缓存][{ invocation.TargetType}.{ invocation.MethodInvocationTarget.Name}] 使用缓存：{cacheEntity.Data}，过期时间{cacheEntity.RecordTime.AddMilliseconds(Expire).ToString("yyyy-MM-dd HH:mm:ss.ffff")}");
                    }
                    else
                    {
                        invocation.Proceed();
                        Log($"[AOP][数据缓存][{ invocation.TargetType}.{ invocation.MethodInvocationTarget.Name}] 缓存过期，重新执行方法并记录缓存：{cacheEntity.Data}，过期时间{DateTime.Now.AddMilliseconds(Expire).ToString("yyyy-MM-dd HH:mm:ss.ffff")}");
                        // Overwrites the stale entry. The method's arguments play no part, so one
                        // entry serves all calls to this method through this attribute instance.
                        CacheList[invocation.MethodInvocationTarget]=new CacheEntity() { Data=invocation.ReturnValue, RecordTime=DateTime.Now };
                    }
                }
                else
                {
                    invocation.Proceed();
                    Log($"[AOP][数据缓存][{ invocation.TargetType}.{ invocation.MethodInvocationTarget.Name}] 缓存不存在，执行方法并记录缓存：{cacheEntity.Data}，过期时间{DateTime.Now.AddMilliseconds(Expire).ToString("yyyy-MM-dd HH:mm:ss.ffff")}");
                    CacheList[invocation.MethodInvocationTarget]=new CacheEntity() { Data=invocation.ReturnValue, RecordTime=DateTime.Now };
                }
            }
        }
        private ConcurrentDictionary<MethodInfo, CacheEntity> CacheList { get; } = new ConcurrentDictionary<MethodInfo, CacheEntity>();
        struct CacheEntity
        {
            public object Data { get; set; }
            public DateTime RecordTime { get; set; }
        }
    }
}
