/*
 * Runs the app's screen-sized main window, where search results, imports, image views and other
 * pages live as closable tabs in tabBox. A file name from the application properties is captured
 * on Loaded and, once content has rendered, opens that file in an image-view tab; with no name the
 * welcome tab appears. Tag-image files and .zip packs import on a background worker, other files
 * go through an import dialog, and results fill one reused import tab. Searches query the image
 * table on the UI thread, then make thumbnails and update tag hit counts in the background.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using PhotoSearch.model;
using PhotoSearch.helpler;
using PhotoSearch.db.sqlite;
using PhotoSearch.viewmodel;
using PhotoSearch.subsystem.misc;
using PhotoSearch.util;
using PhotoSearch.view;
using PhotoSearch.ui;
using PhotoSearch.subsystem.log;
using PhotoSearch.image;

namespace PhotoSearch
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        // 记录tabItem
        Dictionary<string, TabItem> tabMaps = new Dictionary<string, TabItem>();
        // 输入文件名
        string inputFileName;
        // 图片窗口压缩比例
        float sizeScale = 0.85f;

        public MainWindow()
        {
            // Init must follow InitializeComponent because it uses tabBox, which only exists once
            // the XAML has been loaded.
            InitializeComponent();

            // 初始化
            Init();
        }

        private void Init()
        {
            // Sizes the window to the primary screen's working area, which leaves out the taskbar,
            // and pins it to the top-left corner.
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            this.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            this.Left = 0;
            this.Top = 0;

            // 1. init UI
            InitTabBox();

            // Loaded fires before ContentRendered, so inputFileName is already set by the time
            // OnContentRendered reads it.
            ContentRendered += OnContentRendered;
            Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // process arguments //
            if (System.Windows.Application.Current.Properties[App.KEY_INPUT_FILE_NAME] != null)
            {
                // When the key holds nothing, inputFileName stays null and OnContentRendered falls
                // back to the welcome tab.
                inputFileName = System.Windows.Application.Current.Properties[App.KEY_INPUT_FILE_NAME].ToString();
            }
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            if (StringUtil.IsEmpty(inputFileName)) // show welcome
                ShowWelcome();
            else
            {
                // A name that points to a file which doesn't exist opens nothing, not even the
                // welcome tab.
                if (File.Exists(inputFileName))
                    OnOpenTagImageFile(inputFileName);
            }
        }

        private void OnOpenTagImageFile(string fileName)
        {
            string ext = PathUtil.GetFileExtension(fileName);
            // string.Equals compares ordinally and case-sensitively against whatever
            // PathUtil.GetFileExtension returns, so only that exact extension text opens a tab.
            if (string.Equals(ext, TagImage.EXT_WITH_DOT))
            {
                // On null no tab opens.
                TagImageModel tagItem = TagImageHelper.GetOrImportWithDupCheck(fileName);
                if (tagItem != null)
                {
                    ImageVM showImageVM = new ImageVM();
                    showImageVM.ShowImage = tagItem;
                    // The single image goes into a one-item list so the image view gets both its
                    // navigation list and the current item.
                    List<ImageVM> items = new List<ImageVM>();
                    items.Add(showImageVM);
                    AddImageViewTab(items, showImageVM);
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // The press position is taken relative to TitleBox so dragging starts only inside its
            // bounds; for example, on a 400x40 title bar a press at (10, 5) drags the window and
            // one at (10, 50) does not.
            Point pos = e.GetPosition(TitleBox);
            if (e.LeftButton == MouseButtonState.Pressed && 
                pos.X >= 0 && pos.X < TitleBox.ActualWidth &&
                pos.Y >= 0 && pos.Y < TitleBox.ActualHeight)
            {
                this.DragMove();
            }
        }

        private void ShowWelcome()
        {
            AddWelcomeTabIfNotExist();
        }

        private void OnAddTagClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Picks ordinary png/jpeg/jpg pictures; their extension isn't the tag-image one, so
            // OnAddFile routes them to the import dialog.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            // Set filter for file extension
            dialog.Filter = "images|*.png;*.jpeg;*.jpg";
            dialog.Title = "添加图片";
            dialog.RestoreDirectory = true;
            // The working directory is only set when no last path was saved; otherwise
            // InitialDirectory is left unset and RestoreDirectory is on.
            if (StringUtil.IsEmpty(SettingUtil.getLastOpenFilePath()))
                dialog.InitialDirectory = Environment.CurrentDirectory;
            // Display OpenFileDialog by calling ShowDialog method
            Nullable<bool> result = dialog.ShowDialog();
            if (result != true)
                return;

            // save last open dialog path
            SettingUtil.SetLastOpenFilePath(dialog.FileName);

            // FileName holds the first selection, which is the one saved above; FileNames carries
            // every selected file on to OnAddFile.
            if (dialog.FileNames != null && dialog.FileNames.Length > 0)
                OnAddFile(dialog.FileNames);
        }

        private void OnAddApgClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Picks tag-image files and .zip packs, which OnAddFile imports on a background worker
            // rather than through the dialog.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            // Set filter for file extension
            dialog.Filter = "猿图可搜索图片|*"+TagImage.EXT_WITH_DOT+";*.zip";
            dialog.Title = "添加图片";
            dialog.RestoreDirectory = true;
            if (StringUtil.IsEmpty(SettingUtil.getLastOpenFilePath()))
                dialog.InitialDirectory = Environment.CurrentDirectory;
            // Display OpenFileDialog by calling ShowDialog method
            Nullable<bool> result = dialog.ShowDialog();
            if (result != true)
                return;

            // save last open dialog path
            SettingUtil.SetLastOpenFilePath(dialog.FileName);

            if (dialog.FileNames != null && dialog.FileNames.Length > 0)
                OnAddFile(dialog.FileNames);
        }

        private void OnAddFile(string[] fileNames)
        {
            // The route for the whole batch is chosen from the first file's extension alone, so a
            // mixed selection follows whatever the first file is.
            string ext = PathUtil.GetFileExtension(fileNames[0]);
            if (string.Equals(ext, TagImage.EXT_WITH_DOT) || string.Equals(ext, ".zip"))
            {
                // The loading image stays visible until the completion delegate below hides it.
                ShowLoading();
                BackgroundWorkerHelper.Run(delegate(object s, DoWorkEventArgs args)
                {
                    List<TagImageModel> items = ImportFilesAsync(fileNames);
                    if (args != null)
                        args.Result = items;
                },
                delegate(object s, RunWorkerCompletedEventArgs args)
                {
                    HideLoading();
                    try
                    {
                        if (args != null)
                        {
                            List<TagImageModel> items = (List<TagImageModel>)args.Result;
                            // If IMPORT_RESULT_COUNT were 50, importing 120 images would only show
                            // a count message, while 30 images would open the import tab; in that
                            // branch Count is at most the limit, so GetRange returns the whole
                            // list.
                            if (items != null && items.Count > App.IMPORT_RESULT_COUNT)
                                Alert.CustomShow("提示", string.Format("成功导入{0}张图片", items.Count));
                            else
                                AddImportResultTab(items.GetRange(0, Math.Min(items.Count, App.IMPORT_RESULT_COUNT)));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading the result or building the tab is logged and
                        // reported as a failed import.
                        LogUtil.E(ex);
                        Alert.CustomShow("提示", "导入失败");
                    }
                });
            }
            else
                OpenImportDialog(fileNames);
        }

        /**
         * 异步导入
         */
        private List<TagImageModel> ImportFilesAsync(string[] fileNames)
        {
            List<TagImageModel> items = new List<TagImageModel>();
            List<string> imgFiles = new List<string>();
            List<string> packFiles = new List<string>();
            // Sorts names by extension; files that are neither tag images nor .zip packs are
            // dropped without notice.
            foreach (string fileName in fileNames)
            {
                if (string.Equals(PathUtil.GetFileExtension(fileName), TagImage.EXT_WITH_DOT))
                    imgFiles.Add(fileName);
                else if (string.Equals(PathUtil.GetFileExtension(fileName), ".zip"))
                    packFiles.Add(fileName);
            }
            // Tag images are imported before packs, so they come first in the returned list.
            if (imgFiles.Count > 0)
                items.AddRange(TagImageHelper.ImportTagImageBatch(imgFiles, true));
            if (packFiles.Count > 0)
                items.AddRange(PackHelper.ImportPackBatch(packFiles));
            // A small result gets its thumbnails before returning so the import tab can show them;
            // a large one, which only gets a count message, makes them on another background
            // worker and the method returns without waiting.
            if (items != null && items.Count > 0)
            {
                if (items.Count > App.IMPORT_RESULT_COUNT)
                {
                    BackgroundWorkerHelper.Run(delegate(object os, DoWorkEventArgs innerArgs)
                    {
                        GenerateThumbnailFile(items);
                    });
                } else
                {
                    GenerateThumbnailFile(items);
                }
            }
            return items;
        }

        private void GenerateThumbnailFile(List<TagImageModel> list)
        {
            // PerfUtil.Start and Stop bracket the loop so the logged time covers every image in
            // the list.
            PerfUtil.Start(string.Format("生成缩略图({0}张)", list.Count));
            // 生成缩略图
            foreach (TagImageModel item in list)
            {
                TagImageHelper.GenerateThumbnailFile(item.TagImage, item.ImagePath);
            }
            PerfUtil.Stop();
        }

        /**
         * 打开导入弹窗并且导入
         */
        private void OpenImportDialog(string[] fileNames)
        {
            ImportImageFilesDialog importImageFilesDialog = new ImportImageFilesDialog();
            // Show is used rather than ShowDialog, so this method returns at once and the handlers
            // below drive the loading image and the result tab.
            importImageFilesDialog.Show();
            importImageFilesDialog.SetImageFiles(fileNames);
            importImageFilesDialog.ImportStart += delegate(EventArgs e)
            {
                ShowLoading();
            };
            importImageFilesDialog.ImportSuccess += delegate(List<TagImageModel> items, EventArgs evt)
                {
                    HideLoading();
                    // The dialog hands on null items when its import failed.
                    if (items == null)
                        Alert.CustomShow("提示", "导入失败");
                    // AddImportResultTab ignores a null or empty list, so after a failure only the
                    // alert appears.
                    AddImportResultTab(items);
                };
        }

        public void ShowLoading()
        {
            this.LoadingImg.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideLoading()
        {
            // Hidden rather than Collapsed keeps the image's layout space reserved.
            this.LoadingImg.Visibility = System.Windows.Visibility.Hidden;
        }

        private void OnSearchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TriggerSearch();
        }

        private void TriggerSearch()
        {
            string text = this.SearchTextBox.Text;

            // Empty search box text starts nothing; otherwise Search opens or reuses a tab for the
            // text.
            if (!StringUtil.IsEmpty(text))
                Search(text);
        }

        public void Search(string s)
        {
            AddSearchTab(s);
        }

        private List<ImageVM> HandleSearchResult(DataTable dt)
        {
            List<ImageVM> items = new List<ImageVM>();

            // Columns id, tags, path and like must exist in every row; the (string) cast on path
            // fails for a non-string value such as DBNull.
            foreach (DataRow row in dt.Rows)
            {
                ImageVM item = new ImageVM();
                item.ShowImage = new TagImageModel();
                item.ShowImage.Id = row["id"].ToString();
                item.ShowImage.Tag = row["tags"].ToString();
                item.ShowImage.ImagePath = (string)row["path"];
                int isLike = Convert.ToInt32(row["like"]);
                // Any like value above zero counts as liked, e.g. 1 gives true and 0 gives false.
                item.ShowImage.IsLike = isLike > 0;
                items.Add(item);
            }
            return items;
        }

        private TabItem AddSearchTab(string q)
        {
            // An open tab of the search type with the same name is focused and its close icon
            // shown instead of running the query again.
            TabItem ti = FindTabItemByName(Constant.TAB_TYPE_SEARCH, q);
            if (ti != null)
            {
                ti.Focus();
                ((TabHeader)ti.Header).CloseImg.Visibility = Visibility.Visible;
                return ti;
            }
            return AddSearchTabAndQuery(q);
        }

        private TabItem AddSearchTabAndQuery(string q)
        {
            // The new tab is already selected before the query runs, so an empty result still
            // leaves an open tab.
            TabItem ti = JustAddSearchTab(q);

            SearchResultPage tabContent = (SearchResultPage)ti.Content;
            tabContent.IsShowGroup = true;

            // 查询
            long start = ProfileUtil.currentTimeMillis();
            // The query runs synchronously on the UI thread; only thumbnail generation and
            // hit-count updates move to the background below.
            DataTable dt = DbManager.GetInstance().getImageTable().QueryByTag(q);
            LogUtil.D(string.Format("QueryByTag耗时 {0}ms", ProfileUtil.currentTimeMillis() - start));
            // 有查询结果
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                List<ImageVM> items = HandleSearchResult(dt);

                start = ProfileUtil.currentTimeMillis();
                tabContent.SetItems(items);
                LogUtil.D(string.Format("tabContent.SetItems(包括加载封面)耗时 {0}ms", ProfileUtil.currentTimeMillis() - start));
                // 在后台线程加载其他图片
                BackgroundWorkerHelper.Run(delegate(object s, DoWorkEventArgs args)
                {
                    // 生成缩略图
                    foreach (ImageVM item in items)
                    {
                        // Thumbnails are made for every result after the tab has already been
                        // filled.
                        TagImageHelper.GenerateThumbnailFileIfNotExist(item.ShowImage.ImagePath);
                    }
                    // 更新命中分数
                    foreach (string str in TagImageHelper.TagStringSplit(q))
                    {
                        // Each term TagStringSplit yields gets one hit-count update per search, so
                        // a query that splits into two tags updates two entries.
                        DbManager.GetInstance().getTagSearchTable().UpdateHitCount(str);
                    }
                });

                return ti;
            }
            // 无查询结果
            tabContent.SetItems(null);
            LogUtil.D("search no result");
            return ti;
        }

        private TabItem JustAddSearchTab(string q)
        {
            // Builds a selected search-result tab named after the query without querying; callers
            // fill the page themselves.
            SearchResultPage tabContent = new SearchResultPage();
            tabContent.TabName = q;
            tabContent.TabShowName = q;
            TabHeader th = new TabHeader();
            th.Title = q;

            return AddTabContent(th, tabContent);
        }

        public void AddImageViewTab(List<ImageVM> items, ImageVM item)
        {
            // The tab is named after the shown image's tag and opens on that image within the
            // given list; no lookup of existing tabs is made.
            string t = item.ShowImage.Tag;
            ImageViewPage page = new ImageViewPage();
            page.TabName = t;
            page.TabShowName = t;
            page.SetImages(items);
            page.SetImage(item);

            TabHeader th = new TabHeader();
            th.Title = t;
            AddTabContent(th, page);
        }

        public void AddWelcomeTabIfNotExist()
        {
            string t = "欢迎";
            // Adds a welcome tab on each call; no lookup of existing tabs happens here.
            WelcomePage page = new WelcomePage();
            page.TabName = t;
            page.TabShowName = t;

            TabHeader th = new TabHeader();
            th.Title = t;
            AddTabContent(th, page);
        }

        public void AddTopTagTab()
        {
            string t = "更多标签";
            TagsPage page = new TagsPage();
            page.TabName = t;
            page.TabShowName = t;

            TabHeader th = new TabHeader();
            th.Title = t;
            AddTabContent(th, page);
        }

        public void AddGroupSearchTab(List<ImageVM> images)
        {
            // A null or empty list opens nothing; otherwise the ungrouped tab is named after the
            // first image's tag.
            if (images == null || images.Count <= 0)
                return;
            string t = images[0].ShowImage.Tag;
            TabItem ti = JustAddSearchTab(t);
            if (ti == null)
                return;
            SearchResultPage tabContent = (SearchResultPage)ti.Content;
            tabContent.IsShowGroup = false;
            tabContent.SetItems(images);
        }

        private TabItem AddTabContent(TabHeader header, ITabContent content)
        {
            // Every tab is created here: it is appended, made selected, and its header's close
            // event is wired to remove it.
            TabItem ti = new TabItem();
            ti.Header = header;
            ti.Content = content;
            ti.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            ti.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            tabBox.Items.Add(ti);
            // Setting SelectedItem raises SelectionChanged, so TabChanged restyles the headers
            // right away.
            tabBox.SelectedItem = ti;
            SetTabHeaderClose(header, content, ti);
            return ti;
        }

        private void menu1_Loaded(object sender, RoutedEventArgs e)
        {
            InitTabBox();
        }

        private void InitTabBox()
        {
            tabBox.SelectionChanged += TabChanged;
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selection changes inside tab content can also
        /// reach this handler; it only reads tabBox.SelectedItem, so the outcome is the same.
        /// </summary>
        private void TabChanged(object sender, RoutedEventArgs e)
        {
            // When no tab is selected, selectedTab is null and every header gets OnTabUnSelected.
            TabItem selectedTab = (TabItem)tabBox.SelectedItem;

            foreach (TabItem ti in tabBox.Items)
            {
                if (ti == selectedTab)
                    ((TabHeader)ti.Header).OnTabSelected();
                else
                    ((TabHeader)ti.Header).OnTabUnSelected();
            }
        }

        private void searchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                TriggerSearch();
        }

        private ITabContent GetSelectedTabContent()
        {
            TabItem ti = (TabItem)tabBox.SelectedItem;
            // Null when tabBox has no selected tab.
            if (ti == null)
                return null;
            return (ITabContent)ti.Content;
        }

        public void AddImportResultTab(List<TagImageModel> items)
        {
            if (items == null || items.Count <= 0)
                return;

            // Imports share one tab, created on first use and reused while it stays open.
            SearchResultPage tc = AddImportResultTabIfNotExist();

            // 设置数据
            List<ImageVM> showItems = new List<ImageVM>();
            foreach (TagImageModel item in items)
            {
                // Fresh models get copies of id, tag, path and like flag, and each grid bitmap is
                // preloaded before the list is handed to the page.
                ImageVM showItem = new ImageVM();
                showItem.ShowImage = new TagImageModel();
                showItem.ShowImage.Id = item.Id;
                showItem.ShowImage.Tag = item.Tag;
                showItem.ShowImage.ImagePath = item.ImagePath;
                showItem.ShowImage.IsLike = item.IsLike;
                showItem.LoadBitmapImageIfEmptyForGridView();
                showItems.Add(showItem);
            }

            tc.SetItems(showItems);
        }

        private SearchResultPage AddImportResultTabIfNotExist()
        {
            // 查重
            string t = "导入!";
            // Only a tab whose content reports the import type and this exact name counts as a
            // match.
            TabItem ti = FindTabItemByName(Constant.TAB_TYPE_IMPORT, t);
            if (ti != null)
                return ti.Content as SearchResultPage;

            // 添加tab
            SearchResultPage page = new SearchResultPage(false);
            page.TabName = t;
            page.TabShowName = t;

            TabHeader th = new TabHeader();
            th.Title = t;
            AddTabContent(th, page);
            return page;
        }

        // 关闭窗口
        private void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing the main window ends the app under WPF's default shutdown mode.
            this.Close();
        }

        // 最小化
        private void OnMinClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void OnWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 关闭textbox的光标
            Keyboard.ClearFocus();
            // 回到mainGrid上
            this.MainGrid.Focus();
        }

        #region tab标签

        // 设置tabHeader的传递事件
        private void SetTabHeaderClose(TabHeader th, ITabContent tc, TabItem ti)
        {
            // 关闭tab
            delCloseTab d = null;
            // d is declared before it is assigned so the delegate can refer to itself and
            // unsubscribe, leaving later close events from that header with nothing to run.
            d = delegate(string s, EventArgs ev)
            {
                // The content is told it is closing before its tab leaves tabBox.
                tc.OnClose();
                if (d != null)
                    th.CloseTabDelegate -= d;
                RemoveTabContent(ti);
            };
            th.CloseTabDelegate += d;
        }

        private void RemoveTabContent(TabItem ti)
        {
            if (ti != null)
            {
                // Removing the selected tab makes tabBox pick another selection, which again runs
                // TabChanged.
                tabBox.Items.Remove(ti);
            }
        }
        #endregion

        private TabItem FindTabItemByName(string type, string tabName)
        {
            TabItem existTabItem = null;
            // Scans tabs in order and returns the first whose content matches both name and type,
            // or null; each tab's content must implement ITabContent or the cast throws.
            foreach (TabItem ti in tabBox.Items)
            {
                if (object.Equals(tabName, ((ITabContent)ti.Content).TabName) &&
                    object.Equals(type, ((ITabContent)ti.Content).TabType))
                {
                    existTabItem = ti;
                    break;
                }
            }
            return existTabItem;
        }
    }
}
