namespace WelleNo.Business
{
    /// <summary>
    /// 行政区划级别（机构类型 organtype 的取值，未列出的值如 "#" 根节点的 9999 按其他处理）
    /// </summary>
    enum DivisionType
    {
        省级 = 1,
        市级 = 2,
        县级 = 3,
        乡级 = 4,
        村级 = 5,
        其他 = 6,
    }
}
