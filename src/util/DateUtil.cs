using System;

namespace PhotoSearch.util
{
    class DateUtil
    {
        /// <summary>
        /// The text stored in create_date and modify_date. It sorts as text in time order, to the
        /// millisecond.
        /// </summary>
        public static string Current()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
