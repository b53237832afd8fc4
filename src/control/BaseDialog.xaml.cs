/*
 * Provides a dialog frame whose title bar drags its host window and whose close, cancel and
 * confirm handlers close that window. Title and BodyContent are dependency properties for the
 * frame's content. The title bar element is looked up by name in the control template.
 * ConfirmClick and CancelClick are raised only after the window has been closed.
 */
using PhotoSearch.control;
using PhotoSearch.util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoSearch.control
{
    /// <summary>
    /// BaseDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BaseDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached("Title", typeof(string), typeof(BaseDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty BodyContentProperty = DependencyProperty.Register("BodyContent", typeof(object), typeof(BaseDialog),new PropertyMetadata(null));

        public BaseDialog()
        {
            InitializeComponent();
        }

        #region field

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public object BodyContent
        {
            get
            {
                return GetValue(BodyContentProperty);
            }
            set
            {
                SetValue(BodyContentProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Drags only when the press lands inside the title bar. The point is taken relative to the
        /// TitleBarGrid element, so 0 to ActualWidth and 0 to ActualHeight bound it. DragMove needs
        /// the left button still down, which the first test checks.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            FrameworkElement titleBar = FindTitleBar();
            Point p = e.GetPosition(titleBar);
            if (e.LeftButton == MouseButtonState.Pressed && p.X >= 0 && p.X < titleBar.ActualWidth && p.Y >= 0 && p.Y < titleBar.ActualHeight)
            {
                Window parent = FindParent();
                if(parent != null)
                {
                    parent.DragMove();
                }        
            }
        }

        private FrameworkElement FindTitleBar()
        {
            return (FrameworkElement)Template.FindName("TitleBarGrid", this);
        }

        public event RoutedEventHandler ConfirmClick;
        public event RoutedEventHandler CancelClick;

        /// <summary>
        /// Close dismisses the window without raising ConfirmClick or CancelClick.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            InnerDismiss();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            InnerDismiss();
            if (CancelClick != null)
            {
                CancelClick.Invoke(this, e);
            }
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            InnerDismiss();
            if (ConfirmClick != null)
            {
                ConfirmClick.Invoke(this, e);
            }
        }

        /// <summary>
        /// Does nothing when no ancestor Window is found, for example when the control is not
        /// hosted in one.
        /// </summary>
        private void InnerDismiss()
        {
            Window parent = FindParent();
            if (parent != null)
            {
                parent.Close();
            }
        }

        /// <summary>
        /// 获取父级的带标题的无边框Window
        /// </summary>
        /// <returns></returns>
        private Window FindParent()
        {
            // Both dragging and closing act on the Window returned here.
            return ViewUtil.FindAncestor<Window>(this);
        }


    }
}
