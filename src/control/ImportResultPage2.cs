/*
 * Declares a SearchResultPage subclass that has only a parameterless constructor calling base.
 */
using PhotoSearch.view;

namespace PhotoSearch.control
{
    internal class ImportResultPage2 : SearchResultPage
    {
        public ImportResultPage2() :base(){}
    }
}
