/*
 * Extension-method forms of string.IsNullOrEmpty and string.IsNullOrWhiteSpace, callable on null
 * references.
 */
namespace WelleNo.Plugin.Extension
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

    }
}
