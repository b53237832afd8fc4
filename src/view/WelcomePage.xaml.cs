/*
 * Builds the welcome tab once, in the constructor: an image total shown through the view model, a
 * row of recently used tags as search links, and a link that asks the main window to add its
 * top-tags tab.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PhotoSearch.db.sqlite;
using PhotoSearch.helpler;
using PhotoSearch.subsystem.misc;
using PhotoSearch.util;
using PhotoSearch.viewmodel;
using System.Windows.Navigation;
using System.Diagnostics;


namespace PhotoSearch.view
{
    /// <summary>
    /// WelcomePage.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomePage : UserControl, ITabContent
    {
        private WelcomeVM viewModel;

        public WelcomePage()
        {
            InitializeComponent();
            viewModel = new WelcomeVM();
            this.DataContext = viewModel;
            Init();
        }

        private void Init() {
            int total = DbManager.GetInstance().getImageTable().Total();
            viewModel.Total = "共" + total + "张图片";

            //最近搜索 || 热门
            TotalTextPara.Inlines.Add(new Run("最近使用标签:  "));
            // Recent tags come from the tag search table, capped by App.WELCOME_TOP_TAG_COUNT. An
            // empty result leaves only the label.
            DataTable dt = DbManager.GetInstance().getTagSearchTable().QueryTop(App.WELCOME_TOP_TAG_COUNT);
            BrushConverter bc = new BrushConverter();
            Brush foreGround = (Brush)bc.ConvertFromString("#ff0066cc");
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string tag = (string)row["tag"];
                    Hyperlink hyperlink = new Hyperlink(new Run(MiscUtil.FormatTagForView(tag)));
                    hyperlink.FontSize = 13;
                    // The raw tag is kept in Tag for OnTagClick, while the run shows the formatted
                    // form.
                    hyperlink.Tag = tag;
                    hyperlink.Click += OnTagClick;
                    hyperlink.TextDecorations = null;
                    TotalTextPara.Inlines.Add(hyperlink);
                    TotalTextPara.Inlines.Add(new Run("  "));
                }
            }


            //更多
            Hyperlink allTagHyper = new Hyperlink(new Run("更多标签"));
            allTagHyper.FontSize = 15;
            // Only the "more tags" link gets this blue brush.
            allTagHyper.Foreground = foreGround;
            allTagHyper.Click += OnAllTagClick;
            allTagHyper.TextDecorations = null;
            AllTag.Inlines.Add(allTagHyper);
        }


        public event delClosed CloseInitiated;

        public string TabName { get; set; }
        public string TabShowName { get; set; }
        public string TabType {
            get
            {
                return Constant.TAB_TYPE_WELCOME;
            }
        }
        public Brush SolidColorB { get; private set; }

        private void OnTagClick(object sender, RoutedEventArgs e)
        {
            string tag = (string) ((Hyperlink) sender).Tag;
            GetMainWindow().Search(tag);
        }

        private void OnAllTagClick(object sender, RoutedEventArgs e)
        {
            GetMainWindow().AddTopTagTab();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Opens the link with the shell's default handler, whatever its scheme. Handled stops
            // WPF from navigating by itself.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public void OnClose()
        {
            // Drops the view model reference when the tab closes.
            viewModel = null;
        }

        private MainWindow GetMainWindow() {
            return ViewUtil.GetMainWindow(this);
        }

    }
}
