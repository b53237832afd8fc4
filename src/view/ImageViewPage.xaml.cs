/*
 * Shows one image at a time in a tab, with its tags as search links, a description box, an
 * optional source link, like buttons, and mouse pan and zoom. A caller hands over the browsing
 * list with SetImages, then picks the image to show with SetImage. Prev and next find the current
 * image in that list by Id and call SetImage again. SetImage rebuilds everything shown each time,
 * including a fresh scale-then-translate transform, so zoom and pan reset for every image.
 * Description edits are written into the current image model and saved to its image file, and like
 * changes go through TagImageHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using PhotoSearch.helpler;
using PhotoSearch.image;
using PhotoSearch.model;
using PhotoSearch.util;
using PhotoSearch.viewmodel;
using PhotoSearch.db.sqlite;
using System.Windows.Threading;
using System.Diagnostics;
using PhotoSearch.ui;
using System.IO;
using PhotoSearch.subsystem.misc;

namespace PhotoSearch.view
{
    /// <summary>
    /// ImageViewPage.xaml 的交互逻辑
    /// </summary>
    public partial class ImageViewPage : UserControl , ITabContent
    {
        /// <summary>
        /// Bound as DataContext. Its Item holds the image being shown and Index holds that image's
        /// position in images.
        /// </summary>
        private ImageDetailVM viewModel;

        /// <summary>
        /// Browsing order for prev/next and for the counter. It is filled only by SetImages and set
        /// to null in OnClose.
        /// </summary>
        private List<ImageVM> images;

        //缩放参数
        private Double scaleDelta = 0.0015;
        /// <summary>
        /// Zoom bounds for both axes, with scaleDelta as the step per wheel unit. A wheel step that
        /// would leave the range [0.2, 5] is dropped rather than clamped; see FormatScale.
        /// </summary>
        private Double scaleMax = 5;
        private Double scaleMin = 0.2;

        //拖拽参数
        private Point ptCenter;
        /// <summary>
        /// Element that mouse positions are measured against during a drag. It is captured in
        /// PrepareScale.
        /// </summary>
        private UIElement imageViewParent;
        /// <summary>
        /// True between a mouse-down on the image and the next mouse-up or mouse-leave. While it is
        /// set, mouse moves pan the image.
        /// </summary>
        private bool isImageInMove;
        /// <summary>
        /// Last pointer position in parent coordinates, so each move applies only the change since
        /// the previous event.
        /// </summary>
        private double lastMouseX;
        private double lastMouseY;

        public ImageViewPage()
        {
            InitializeComponent();
            // Each page owns its view model and starts with an empty list, so SetImage works even
            // if SetImages was never called.
            viewModel = new ImageDetailVM();
            this.DataContext = viewModel;
            images = new List<ImageVM>();
        }

        public string TabName { get; set; }
        public string TabShowName { get; set; }
        public string TabType
        {
            get
            {
                return Constant.TAB_TYPE_IMAGE_VIEW;
            }
        }

        /// <summary>
        /// 由外部指定显示当前的图片
        /// </summary>
        /// <param name="item"></param>
        public void SetImage(ImageVM item)
        {
            // This is -1 when the item is not in images. The counter then reads 0/N.
            int index = FindIndex(item);
            // A new wrapper around the same ShowImage, so the large bitmap is loaded into this
            // wrapper and not into the item passed in.
            ImageVM imageDetailVm = new ImageVM();
            imageDetailVm.ShowImage = item.ShowImage;
            
            long time = ProfileUtil.currentTimeMillis();
            imageDetailVm.LoadBitmapImageIfEmpty();
            LogUtil.I(String.Format("加载大图耗时：{0}ms", ProfileUtil.currentTimeMillis() - time));

            viewModel.Item = imageDetailVm;
            viewModel.Index = index;

            ShowTagLink(imageDetailVm.ShowImage.Tag);

            ImageView.Source = imageDetailVm.BitmapImage;
            handleLikeView(imageDetailVm.ShowImage.IsLike);

            // Runs after Source is set. It installs a new scale (Children[0]) and translate
            // (Children[1]) pair that the mouse handlers cast by index, so that order must hold.
            // Replacing the pair resets zoom and pan for the new image.
            PrepareScale();

            DescTextBox.Text = item.ShowImage.TagImage.GetExtInfoString("desc");

            string urlStr = item.ShowImage.TagImage.GetExtInfoString("url");
            // With no url stored, the whole link row is hidden.
            if (StringUtil.IsEmpty(urlStr))
            {
                urlBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                urlBox.Visibility = System.Windows.Visibility.Visible;
                urlText.Text = urlStr;
                try
                {
                    // A relative or malformed link throws here. The failure is logged, and the
                    // link text is still shown with no target.
                    urlLink.NavigateUri = new Uri(urlText.Text, UriKind.Absolute);
                }
                catch (Exception)
                {
                    urlLink.NavigateUri = null;
                    LogUtil.W("图片链接格式不正确");
                }
            }
            
            if (images != null)
            {
                // The counter is one-based: index 0 of 12 images displays as 1/12.
                SeqText.Text = (viewModel.Index + 1) + "/" + images.Count;
            }
        }

        private void ShowTagLink(String tag)
        {
            string[] arr = TagImageHelper.TagStringSplit(tag);
            Style hyperLinkStyle = this.FindResource("HyperLinkOnBlack") as Style;
           
            // Clearing first keeps the links of the previous image from piling up. Each link shows
            // the formatted tag but keeps the raw tag in Tag, and a click searches for that raw
            // tag.
            TagTextPara.Inlines.Clear();
            if (arr != null)
            {
                foreach (string s in arr)
                {
                    Hyperlink link = new Hyperlink(new Run(MiscUtil.FormatTagForView(s)));
                    link.Style = hyperLinkStyle;
                    link.FontSize = 15;
                    link.Tag = s;
                    link.Click += OnTagClick;
                    TagTextPara.Inlines.Add(link);
                    TagTextPara.Inlines.Add(new Run("  "));
                }
            }
        }

        private void OnTagClick(object sender, RoutedEventArgs e)
        {
            // Reads the raw tag that ShowTagLink stored, not the displayed text.
            string tag = (string) ((Hyperlink) sender).Tag;
            ViewUtil.GetMainWindow(this).Search(tag);
        }

        /// <summary>
        /// 批量设置图片
        /// </summary>
        /// <param name="items"></param>
        public void SetImages(List<ImageVM> items)
        {
            // A null or empty list leaves the current list in place rather than clearing it.
            if (items != null && items.Count > 0)
            {
                images.Clear();
                images.AddRange(items);
            }
        }

        /// <summary>
        /// 翻页控制
        /// </summary>
        public void OnPrevClick(object sender, RoutedEventArgs e)
        {
            if (images != null && images.Count > 0)
            {
                for (int i = 0; i < images.Count; i++)
                {
                    // Matching is by Id. On the first image, or when the current image is not in
                    // the list, the click does nothing.
                    if (images[i].ShowImage.Id == viewModel.Item.ShowImage.Id && i > 0)
                    {
                        SetImage(images[i - 1]);
                        return;
                    }

                }
            }
        }

        public void OnNextClick(object sender, RoutedEventArgs e)
        {
            if (images != null && images.Count > 0)
            {
                for (int i = 0; i < images.Count; i++)
                {
                    // Mirror of OnPrevClick: on the last image, or when the current image is not
                    // listed, the click does nothing.
                    if (images[i].ShowImage.Id == viewModel.Item.ShowImage.Id && i < images.Count - 1)
                    {
                        SetImage(images[i + 1]);
                        return;
                    }
                }
            }
        }

        //查找是否在数组中
        private int FindIndex(ImageVM item)
        {
            if (images == null || images.Count <= 0)
            {
                return -1;
            }

            for (int i = 0; i < images.Count; i++)
            {
                if (images[i].ShowImage.Id == item.ShowImage.Id)
                {
                    return i;
                }
            }

            return -1;
        }

        public event delClosed CloseInitiated;

        /// <summary>
        /// A non-empty, changed value is saved. An empty or unchanged value puts the stored text
        /// back, so clearing the box restores the old description instead of deleting it.
        /// </summary>
        private void OnDescInputUpdate(object sender, RoutedEventArgs e) {
            string key = "desc";
            string newVal = DescTextBox.Text;
            if (!StringUtil.IsEmpty(newVal) && newVal != GetCurrentTagImage().GetExtInfoString(key)) {
                SaveDesc(newVal);
            } else {
                DescTextBox.Text = GetCurrentTagImage().GetExtInfoString(key);
            }
        }

        private void SaveTag(string tag) {
            // The database row is updated before the in-memory model. The header size is
            // recomputed before the file is written, so the file is saved with the new tag.
            string id = GetCurrentTagImageModel().Id;
            DbManager.GetInstance().getImageTable().UpdateTagById(id, tag);
            GetCurrentTagImageModel().Tag = tag;
            GetCurrentTagImage().UpdateHeaderSize();
            SyncToFile();
        }

        private void SaveUrl(string v) {
            GetCurrentTagImage().SetExtInfoString("url", v);
            GetCurrentTagImage().UpdateHeaderSize();
            SyncToFile();
        }

        private void SaveDesc(string v) {
            // Same sequence as SaveTag without the database step: change the ext info, recompute
            // the header size, then write the file.
            GetCurrentTagImage().SetExtInfoString("desc", v);
            GetCurrentTagImage().UpdateHeaderSize();
            SyncToFile();
        }

        private void SyncToFile() {
            // Writes the whole current model back to its image file.
            TagImageFileIO.Save(GetCurrentTagImageModel());
        }


        private void OnLikeClick(object sender, RoutedEventArgs e) {
            Control control = sender as Control;
            // Images without an Id are left unchanged. On success the clicked Like button hides
            // and LikedBtn shows. OnUnLikeClick does the reverse with the value 0.
            if (!StringUtil.IsEmpty(GetCurrentTagImageModel().Id)) {
                TagImageHelper.UpdateLike(GetCurrentTagImageModel(), 1);
                LikedBtn.Visibility = System.Windows.Visibility.Visible;
                control.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnUnLikeClick(object sender, RoutedEventArgs e) {
            string id = GetCurrentTagImageModel().Id;
            Control control = sender as Control;
            if (!StringUtil.IsEmpty(id)) {
                TagImageHelper.UpdateLike(GetCurrentTagImageModel(), 0);
                LikeBtn.Visibility = System.Windows.Visibility.Visible;
                control.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void OnSaveToDesktopClick(object sender, RoutedEventArgs e) {
            ImageVM imageVm = viewModel.Item;
            
            // The export name drops the extension and is passed through ToOriginImageName. An
            // empty name skips the export.
            string filename = System.IO.Path.GetFileNameWithoutExtension(imageVm.ShowImage.ImagePath);
            if (!StringUtil.IsEmpty(filename))
            {
                filename = TagImageHelper.ToOriginImageName(filename);
                TagImageFileIO.Export(PathUtil.GetDesktopDir() + "\\" + filename, imageVm.ShowImage.TagImage);
            }
           
            Alert.CustomShow("提示", "图片已导出到桌面");
        }

        private void handleLikeView(Boolean liked) {
            // Exactly one of the two buttons is visible: liked shows LikedBtn, and not liked shows
            // LikeBtn.
            LikeBtn.Visibility = getLikeVisibility(!liked);
            LikedBtn.Visibility = getLikeVisibility(liked);
        }

        private TagImageModel GetCurrentTagImageModel() {
            return viewModel.Item.ShowImage;
        }

        private TagImage GetCurrentTagImage() {
            return viewModel.Item.ShowImage.TagImage;
        }

        private Visibility getLikeVisibility(Boolean liked) {
            if (!liked) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;

        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Only http and https links are opened by the shell, and any other scheme is ignored.
            // Handled is set either way, so WPF does not try to navigate by itself.
            if (e.Uri != null && (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps)) {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            e.Handled = true;
        }

        public void OnClose()
        {
            // Drops the references to the current item, the view model and the list, so the closed
            // tab holds no image data.
            viewModel.Item = null;
            viewModel = null;
            if (images != null)
            {
                images.Clear();
            }
            images = null;
        }


        private void PrepareScale() {
            // Capture the parent control that is used to determine the bounds
            // to allow the image to be dragged.
            imageViewParent = VisualTreeHelper.GetParent(ImageView) as UIElement;


            var scaleTransform = new ScaleTransform();
            var translateTransform = new TranslateTransform();
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);
            ImageView.RenderTransform = transformGroup;
        }

        private void image_MouseDown(object sender, MouseButtonEventArgs e) {
            isImageInMove = true;
            // Positions are taken relative to the parent, which the translate does not move, so
            // the next change reflects only pointer motion. The Hand cursor is set for the whole
            // app through Mouse.OverrideCursor until OnDragEnd clears it.
            lastMouseX = e.GetPosition(imageViewParent).X;
            lastMouseY = e.GetPosition(imageViewParent).Y;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void image_MouseMove(object sender, MouseEventArgs e) {
            if (isImageInMove) {
                var x = e.GetPosition(imageViewParent).X;
                var y = e.GetPosition(imageViewParent).Y;
                var transformGroup = (TransformGroup)ImageView.RenderTransform;
                var translateTransform = (TranslateTransform)transformGroup.Children[1];
                // Adds the pointer movement since the last event. For example, moving from
                // (100,50) to (110,47) shifts the image 10 right and 3 up.
                translateTransform.X = translateTransform.X + (x - lastMouseX);
                translateTransform.Y = translateTransform.Y + (y - lastMouseY);
                lastMouseX = x;
                lastMouseY = y;
            }
        }

        private void image_MouseUp(object sender, MouseEventArgs e) {
            OnDragEnd();
        }
        /// <summary>
        /// Leaving the image also ends the drag, so a release outside it cannot leave panning
        /// switched on.
        /// </summary>
        private void image_MouseLeave(object sender, MouseEventArgs e) {
            OnDragEnd();
        }

        private void OnDragEnd() {
            isImageInMove = false;
            Mouse.OverrideCursor = null;
        }

        private void image_MouseWheel(object sender, MouseWheelEventArgs e) {
            var transformGroup = (TransformGroup) ImageView.RenderTransform;
            var scaleTransform = (ScaleTransform)transformGroup.Children[0];
            
            // For a 120-unit notch, 120 × 0.0015 = 0.18, so the scale goes from 1.0 to 1.18 on the
            // way up and from 1.0 to 0.82 on the way down. Both axes use the same step, so they
            // stay equal.
            double preScaleVal = e.Delta * scaleDelta;
            scaleTransform.ScaleX = FormatScale(scaleTransform.ScaleX, preScaleVal);
            scaleTransform.ScaleY = FormatScale(scaleTransform.ScaleY, preScaleVal);

            // Set the desired point zoom around
            scaleTransform.CenterX = ImageView.RenderSize.Width/2;
            scaleTransform.CenterY = ImageView.RenderSize.Height/2;
        }

        /// <summary>
        /// Returns old + delta only when the result lies within [scaleMin, scaleMax]; otherwise it
        /// keeps old. So at 4.9 a +0.18 step is refused rather than moving to 5.
        /// </summary>
        private Double FormatScale(Double old, Double delta) {
            Double resultValue = old + delta;
            if (resultValue <= scaleMax && resultValue >= scaleMin) {
                return resultValue;
            }
            return old;
        }


    }
}
