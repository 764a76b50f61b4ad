/*
 * Names four reference ellipsoids, numbered 0 to 3 in listed order.
 */
namespace WelleNo.Arcgis.Core.Utility
{
    public enum Ellipsoids { XiAn1980, CGCS2000, BeiJing1954, WGS1984 }
}
