/*
 * Declares an Image subclass that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhotoSearch.component
{
    class GifImage : Image
    {
    }
}
