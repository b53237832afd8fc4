/*
 * Holds the type strings that tab contents report through TabType and that FindTabItemByName
 * matches against.
 */
using System;

namespace PhotoSearch.subsystem.misc
{
    class Constant
    {
        public static String TAB_TYPE_SEARCH = "search_result";
        public static String TAB_TYPE_TAGS = "tags";
        public static String TAB_TYPE_IMAGE_VIEW = "image_view";
        public static String TAB_TYPE_WELCOME = "welcome";
        public static String TAB_TYPE_IMPORT = "import";
    }
}
