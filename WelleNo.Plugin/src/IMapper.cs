/*
 * Converts an arbitrary source object into a reference type T chosen by the caller.
 */
namespace WelleNo.Plugin
{
    /// <summary>
    /// 映射
    /// </summary>
    public interface IMapper
    {
        T Map<T>(object source) where T : class;
    }
}
