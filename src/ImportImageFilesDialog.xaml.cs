/*
 * Lets the user preview the chosen image files and enter tags for them. Nothing happens until
 * confirm. Then ImportStart is raised, and the files are imported with the typed tags on a
 * background worker. After that, ImportSuccess is raised with the new models, or with null after
 * the error is logged. Confirm imports whatever list SetImageFiles last stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PhotoSearch.helpler;
using PhotoSearch.model;
using PhotoSearch.util;

namespace PhotoSearch
{
    /// <summary>
    /// Raised on the UI thread just before the background import starts.
    /// </summary>
    public delegate void delImportStart(EventArgs e);

    /// <summary>
    /// items is null when the import threw; otherwise it holds one model per imported file, in file
    /// order.
    /// </summary>
    public delegate void delImportSuccess(List<TagImageModel> items, EventArgs e);

    /// <summary>
    /// Lists the chosen jpg/png files and takes the tags to give them. Nothing is raised until the
    /// user confirms.
    /// </summary>
    public partial class ImportImageFilesDialog : Window
    {
        /// <summary>
        /// Kept for confirm, because the preview images don't keep their paths.
        /// </summary>
        private string[] imageFiles;

        private TextBox tagTextBox = new TextBox();

        private WrapPanel imagePanel = new WrapPanel();

        public event delImportStart ImportStart;

        public event delImportSuccess ImportSuccess;

        public ImportImageFilesDialog()
        {
            // Must run first so that DialogFrame exists when the body is assigned to it.
            InitializeComponent();

            // The chosen pictures above, the tags text box below.
            Label tagLabel = new Label();
            tagLabel.Content = "标签:";
            DockPanel tagPanel = new DockPanel();
            tagPanel.Margin = new Thickness(0, 8, 0, 0);
            tagPanel.Children.Add(tagLabel);
            tagPanel.Children.Add(tagTextBox);
            // Docked to the bottom and added before the scroll viewer, so the scroll viewer, as
            // the last child, fills the space that is left.
            DockPanel.SetDock(tagPanel, Dock.Bottom);
            ScrollViewer imageScroll = new ScrollViewer();
            imageScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            imageScroll.Content = imagePanel;
            DockPanel body = new DockPanel();
            body.Margin = new Thickness(10);
            body.Children.Add(tagPanel);
            body.Children.Add(imageScroll);
            DialogFrame.BodyContent = body;
        }

        /// <summary>
        /// Shows each picture App.IMPORT_IMAGE_WIDTH wide.
        /// </summary>
        public void SetImageFiles(string[] files)
        {
            imageFiles = files;
            // Removes earlier previews, so a second call replaces the list instead of adding to
            // it.
            imagePanel.Children.Clear();
            foreach (string file in files)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // The Uri constructor throws for a relative path, so files must be absolute paths.
                bitmap.UriSource = new Uri(file);
                // Decodes at the display width, so a large photo is not held at full size; the
                // height follows the aspect ratio.
                bitmap.DecodePixelWidth = App.IMPORT_IMAGE_WIDTH;
                bitmap.EndInit();
                Image image = new Image();
                image.Source = bitmap;
                image.Width = App.IMPORT_IMAGE_WIDTH;
                image.Margin = new Thickness(4);
                imagePanel.Children.Add(image);
            }
        }

        /// <summary>
        /// Imports in the background. ImportSuccess is raised on the UI thread, with null items when
        /// the import failed.
        /// </summary>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            // Both values are read here, on the UI thread, because the worker must not touch the
            // TextBox, and a later SetImageFiles call must not change this import's list.
            string tags = tagTextBox.Text;
            string[] files = imageFiles;
            if (ImportStart != null)
            {
                ImportStart(EventArgs.Empty);
            }
            BackgroundWorkerHelper.Run(delegate(object s, DoWorkEventArgs args)
            {
                // Whatever is stored in Result is handed to the completed handler below.
                args.Result = TagImageHelper.ImportImageFiles(files, tags);
            },
            delegate(object s, RunWorkerCompletedEventArgs args)
            {
                List<TagImageModel> items = null;
                // When the work threw, reading args.Result would itself throw, so Result is only
                // read when there is no Error.
                if (args.Error != null)
                {
                    LogUtil.E(args.Error);
                }
                else
                {
                    items = (List<TagImageModel>)args.Result;
                }
                // Raised in both cases, so the listener always hears that the import ended.
                if (ImportSuccess != null)
                {
                    ImportSuccess(items, EventArgs.Empty);
                }
            });
        }
    }
}
