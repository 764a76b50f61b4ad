// Stand-in for PWMIS.Common.EntityMapType of the PWMIS (PDF.NET SOD) ORM: what an entity maps to.
namespace PWMIS.Common
{
    /// <summary>
    /// 实体映射类型
    /// </summary>
    public enum EntityMapType
    {
        /// <summary>表</summary>
        Table,
        /// <summary>行映射（表或视图的行）</summary>
        RowMap,
        /// <summary>默认（按表映射）</summary>
        Default
    }
}
