/*
 * Small WPF helpers for getting from an element to its main window, reading a hyperlink's text,
 * and finding an ancestor of a given type.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PhotoSearch.util
{
    class ViewUtil
    {
        /// <summary>
        /// The MainWindow that holds element, or null.
        /// </summary>
        public static MainWindow GetMainWindow(DependencyObject element)
        {
            return Window.GetWindow(element) as MainWindow;
        }

        public static string GetHyperLinkText(Hyperlink hyperlink)
        {
            // The text of all the content between the link's start and end.
            return new TextRange(hyperlink.ContentStart, hyperlink.ContentEnd).Text;
        }

        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so element itself is never returned. element must
            // be a Visual or Visual3D, and the result is null when no ancestor is a T.
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
