namespace PhotoSearch.subsystem.misc
{
    class MiscUtil
    {
        /// <summary>
        /// The text shown for one tag link; the link's Tag keeps the raw tag for the search.
        /// </summary>
        public static string FormatTagForView(string tag)
        {
            return "#" + tag;
        }
    }
}
