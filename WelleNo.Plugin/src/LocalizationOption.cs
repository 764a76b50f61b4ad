/*
 * Holds the default language code, taken from the creating thread's culture name when the instance
 * is built.
 */
namespace WelleNo.Plugin
{
    using System.Threading;

    /// <summary>
    /// 本地化配置        
    /// </summary>
    public class LocalizationOption
    {
        internal LocalizationOption()
        {
        }

        public string DefaultLanguageCode { get; set; } = Thread.CurrentThread.CurrentCulture.Name;
    }
}
