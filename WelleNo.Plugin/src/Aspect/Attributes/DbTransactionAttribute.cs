/*
 * Wraps an intercepted method in a database transaction. The transaction comes from the static
 * DefaultDb property of a helper type, loaded by reflection from the application's base directory.
 * The type is resolved once in the static constructor. Each Intercept call begins a transaction
 * and rolls back and rethrows if the method throws. Otherwise it commits, either at once or, for a
 * still-running Task, when that task ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Aspect.Attributes
{
    /// <summary>
    /// 声明数据库事务，在方法执行前开启事务，执行后提交事务（方法抛出异常时回滚）
    /// <para>使用该特性时,必须安装[WelleNo.Utility]包</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DbTransactionAttribute : Interceptor
    {
        private static Type dbHelperType;
        static DbTransactionAttribute()
        {
            //保证主dll引用了WelleNo.Utility.dll
            string dbhelperFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Utility.dll");
            if (!File.Exists(dbhelperFile))
            {
                // This is thrown from the static constructor, so the first use of this attribute
                // type fails with a TypeInitializationException wrapping it.
                throw new FileNotFoundException("请先引入WelleNo.Utility NuGet包", dbhelperFile);
            }
            dbHelperType = Assembly.LoadFrom(dbhelperFile).GetType($"WelleNo.Utility.Db.DbHelper");
        }

        public override void Intercept(IInvocation invocation)
        {
            Log($"[AOP][{invocation.TargetType}.{invocation.MethodInvocationTarget.Name}]开启数据库事务");
            // DefaultDb is read through dynamic on every call, so BeginTransaction, Commit and
            // Rollback are bound at run time against whatever object it returns.
            dynamic defalutDb=dbHelperType.GetProperty("DefaultDb",BindingFlags.Static | BindingFlags.Public).GetValue(null);
            defalutDb.BeginTransaction();
            try
            {
                invocation.Proceed();
            }
            catch
            {
                // A failed method leaves nothing of its writes behind.
                defalutDb.Rollback();
                Log($"[AOP][{invocation.TargetType}.{invocation.MethodInvocationTarget.Name}]回滚数据库事务");
                throw;
            }
            //处理异步任务情况
            if (invocation.ReturnValue is Task task&&!task.IsCompleted)
            {
                task.ContinueWith(p => {
                    // A faulted or cancelled task leaves nothing of its writes behind either.
                    if (p.IsFaulted || p.IsCanceled)
                    {
                        defalutDb.Rollback();
                        Log($"[AOP][{invocation.TargetType}.{invocation.MethodInvocationTarget.Name}]回滚数据库事务");
                        return;
                    }
                    defalutDb.Commit();
                    Log($"[AOP][{invocation.TargetType}.{invocation.MethodInvocationTarget.Name}]提交数据库事务");
                });
            }
            else
            {
                defalutDb.Commit();
                Log($"[AOP][{invocation.TargetType}.{invocation.MethodInvocationTarget.Name}]提交数据库事务");
            }
        }
    }
}
