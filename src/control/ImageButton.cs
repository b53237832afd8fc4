/*
 * Defines a Button with an added ImageSource dependency property, null by default, and a default
 * style key of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoSearch.control
{
    public class ImageButton : Button 
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton),
            new UIPropertyMetadata(null));

        static ImageButton()
        {
            // Without this override the control takes the plain Button style; with it, WPF looks
            // for a style keyed by ImageButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new
                FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }
    }
}
