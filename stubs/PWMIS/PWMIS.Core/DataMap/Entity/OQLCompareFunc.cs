// Stand-in for the OQLCompareFunc delegates of the PWMIS (PDF.NET SOD) ORM: a condition built from a
// comparer (and the query's entity) inside OQL.Where.
namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 构造条件比较对象的委托
    /// </summary>
    public delegate OQLCompare OQLCompareFunc(OQLCompare cmp);

    /// <summary>
    /// 构造条件比较对象的委托，p 为查询的实体
    /// </summary>
    public delegate OQLCompare OQLCompareFunc<T>(OQLCompare cmp, T p);
}
