using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoSearch.component;
using PhotoSearch.subsystem.misc;
using PhotoSearch.util;
using PhotoSearch.viewmodel;

namespace PhotoSearch.view
{
    /// <summary>
    /// Pictures of a search, a group or an import, wrapping, each App.SEARCH_IMAGE_HEIGHT high.
    /// </summary>
    public partial class SearchResultPage : UserControl, ITabContent
    {
        private string tabType;

        private List<ImageVM> items;

        public SearchResultPage() : this(true)
        {
        }

        /// <summary>
        /// isSearch false makes this the import results page.
        /// </summary>
        public SearchResultPage(bool isSearch)
        {
            InitializeComponent();
            // Height is a double, and XAML would not convert the int constant.
            Resources["ImageHeight"] = (double)App.SEARCH_IMAGE_HEIGHT;
            tabType = isSearch ? Constant.TAB_TYPE_SEARCH : Constant.TAB_TYPE_IMPORT;
        }

        public string TabName { get; set; }
        public string TabShowName { get; set; }
        public string TabType
        {
            get { return tabType; }
        }

        /// <summary>
        /// True shows one cover per tag instead of every picture.
        /// </summary>
        public bool IsShowGroup { get; set; }

        /// <summary>
        /// Null shows a "no result" text.
        /// </summary>
        public void SetItems(List<ImageVM> items)
        {
            this.items = items;
            NoResultText.Visibility = items == null ? Visibility.Visible : Visibility.Collapsed;
            if (items == null)
            {
                ImageList.ItemsSource = null;
            }
            else if (IsShowGroup)
            {
                ImageList.ItemsSource = ImageListGrouper.LoadAndGroupSearchListByTag(items);
            }
            else
            {
                foreach (ImageVM item in items)
                {
                    item.LoadBitmapImageIfEmptyForGridView();
                }
                ImageList.ItemsSource = items;
            }
        }

        /// <summary>
        /// A group of several pictures opens in its own tab; a picture opens in the viewer.
        /// </summary>
        private void OnItemClick(object sender, MouseButtonEventArgs e)
        {
            ImageVM item = (ImageVM)((FrameworkElement)sender).DataContext;
            SearchImageVM group = item as SearchImageVM;
            if (group != null && group.IsGroup)
            {
                ViewUtil.GetMainWindow(this).AddGroupSearchTab(group.Images);
            }
            else
            {
                ViewUtil.GetMainWindow(this).AddImageViewTab(group != null ? group.Images : items, item);
            }
        }

        public void OnClose()
        {
            ImageList.ItemsSource = null;
            items = null;
        }
    }
}
