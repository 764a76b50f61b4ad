/*
 * Host builder settings with extra assembly import on by default; Current is a shared instance
 * even though the constructor is public.
 */
namespace WelleNo.Plugin
{
    /// <summary>
    /// 主机构建器配置参数 
    /// </summary>
    public class HostBuilderOptions
    {
        public bool IsExtraAssemblyImportEnabled { get; set; } = true;

        public HostBuilderOptions()
        {

        }

        internal static HostBuilderOptions Current { get; } = new HostBuilderOptions();
    }
}
