/*
 * Logs timing and process memory around an intercepted call. It formats the arguments, records
 * private memory and logs a start line, then times Proceed with a Stopwatch. Afterwards it logs
 * elapsed milliseconds, end memory and the megabyte difference.
 */
using System;
using System.Diagnostics;
using System.Linq;
using WelleNo.Plugin.Extension;

namespace WelleNo.Plugin.Aspect.Attributes
{
    /// <summary>
    /// 性能诊断特性，AOP。记录了代理方法执行前后的内存变化和执行耗时
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DiagnosisAttribute : Interceptor
    {
        public override void Intercept(IInvocation invocation)
        {
            var fullName = invocation.TargetType; //方法所属类型全名 
            var methodName = invocation.MethodInvocationTarget.Name;    //方法名称
            var paramInfo = GetMethodParamsInfo(invocation.Arguments);   //方法参数值
            string startMemInfo, endMemsInfo;//内存消耗
            long endMems;
            long startMems;
            startMemInfo=GetMemory(out startMems);
            var logText = $"[AOP][性能诊断][{fullName}.{methodName}({paramInfo})] 开始执行于{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}，内存占用：{startMemInfo}";

            stopwatch.Start(); //  开始监视代码运行时间
            Log(logText);
            //执行代理方法
            invocation.Proceed();
            //停止监视
            stopwatch.Stop();
            //获取内存信息
            endMemsInfo=GetMemory(out endMems);
            logText=$"[AOP][性能诊断][{fullName}.{methodName}({paramInfo})] 结束执行于{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}，耗时{stopwatch.ElapsedMilliseconds}毫秒，内存占用：{endMemsInfo}，波动：{endMems-startMems}MB";
            stopwatch.Reset();
            Log(logText);
        }
        /// <summary>
        /// One Stopwatch per attribute instance, reused across calls; the Reset after each call
        /// keeps one timing from adding to the next.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();
        private string GetMethodParamsInfo(object[] paramList)
        {
            // No arguments and a null array both print as "null". Otherwise each value's ToString,
            // with null values shown as "null", is folded into one comma-separated string, e.g. 1,
            // null, "a" gives "1,null,a".
            if (paramList==null||paramList.Length==0)
            {
                return "null";
            }
            return paramList.Select(p => p==null ? "null" : p.ToString()).AggregateOrDefault((x, y) => x+","+y);
        }
        private string GetMemory(out long m)
        {
            Process currentProcess = Process.GetCurrentProcess();
            m=currentProcess.PrivateMemorySize64;
            // Two integer divisions by 1024 turn bytes into whole megabytes, e.g. 157,286,400
            // bytes gives 153,600 then 150, so the logged difference is between truncated values.
            for (int i = 0; i < 2; i++)
            {
                m=m/1024;
            }
            return m.ToString()+"MB";
        }

    }
}
