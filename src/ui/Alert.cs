using System.Windows;

namespace PhotoSearch.ui
{
    class Alert
    {
        /// <summary>
        /// A message in ExportResultDialog over the main window.
        /// </summary>
        public static void CustomShow(string title, string message)
        {
            ExportResultDialog dialog = new ExportResultDialog();
            dialog.Owner = Application.Current.MainWindow;
            dialog.TitleLabel.Content = title;
            dialog.SetLabel(message);
            dialog.ShowDialog();
        }
    }
}
