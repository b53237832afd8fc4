/*
 * True for null or an empty string; whitespace counts as text.
 */
namespace PhotoSearch.util
{
    class StringUtil
    {
        public static bool IsEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
