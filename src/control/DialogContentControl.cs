/*
 * Defines a UserControl that carries extra content in its Body dependency property, which is null
 * by default.
 */
using System.Windows.Controls;
using System.Windows;

namespace PhotoSearch.control
{
    public class DialogContentControl : UserControl
    {
        public static readonly DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(object), typeof(DialogContentControl), new UIPropertyMetadata(null));

        static DialogContentControl()
        {
            // Overriding the default style key makes WPF look up a style keyed by
            // DialogContentControl instead of the UserControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogContentControl), new FrameworkPropertyMetadata(typeof(DialogContentControl)));
        }

        public object Body
        {
            get
            {
                return GetValue(BodyProperty);
            }
            set
            {
                SetValue(BodyProperty, value);
            }
        }
    }
}
