/*
 * Enumerates two check levels; the Chinese-named members are aliases with the same values as
 * Check2 and Check3.
 */
using System.ComponentModel;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 检查类型
    /// </summary>
    public enum CheckType
    {
        [Description("二级检查")]
        Check2,
        [Description("三级检查")]
        Check3,
        二级检查 = Check2,
        三级检查 = Check3
    }
}
