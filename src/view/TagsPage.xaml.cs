/*
 * Shows the tag cloud tab: up to 200 tags from the tag table as links sized by how many images
 * carry them, where a click runs a search in the main window. Work starts on the Loaded event,
 * when the page has a window to show the loading animation on. If the tag table is empty, counts
 * are rebuilt in the background first and the cloud is drawn afterwards. Otherwise stored counts
 * are drawn at once and refreshed in the background without a redraw. The rebuild recounts tags
 * from every image row and replaces the whole table.
 */
using System.Collections.Generic;
using System.ComponentModel;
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


namespace PhotoSearch.view
{
    /// <summary>
    /// TagsPage.xaml 的交互逻辑
    /// </summary>
    public partial class TagsPage : UserControl, ITabContent
    {
        public TagsPage()
        {
            InitializeComponent();
            this.Loaded += ViewLoaded;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            Init();
        }


        public string TabName { get; set; }
        public string TabShowName { get; set; }
        public string TabType
        {
            get { return Constant.TAB_TYPE_TAGS; }
        }

        public event delClosed CloseInitiated;

        public void OnClose()
        {

        }


        private void Init() {
            
            // An empty tag table leaves nothing to draw, so the first drawing must wait for the
            // rebuild.
            if (DbManager.GetInstance().getTagTable().Total() <= 0) {
                // The page may be closed before the rebuild ends, so the loading animation is
                // hidden on the window it was shown on.
                MainWindow mainWindow = GetMainWindow();
                mainWindow.ShowLoading();  //显示加载动画

                BackgroundWorkerHelper.Run(
                    (s, args) => {
                       
                        SyncTagAtBg();

                    }, (s, args) => {
                        mainWindow.HideLoading();
                        QueryTagAndRender();
                    });
            } else {
                // Draws the stored counts at once. The refresh that follows only updates the table
                // and does not redraw this page.
                QueryTagAndRender();
                //启动后台更新
                BackgroundWorkerHelper.Run((s, args) => {
                   
                    SyncTagAtBg();

                });
            }

        }

        private void QueryTagAndRender() {
            DataTable dt = DbManager.GetInstance().getTagTable().QueryTop("200"); //取数据
            // The total image count is the denominator for each tag's share in RenderWithTags.
            int total = DbManager.GetInstance().getImageTable().Total(); //总图片数
            RenderWithTags(dt, total);
        }

        /// <summary>
        /// Tags are packed into paragraphs of 20. Size comes from each tag's share of all images:
        /// 30 of 200 (0.15) gives 40, 8 of 200 (0.04) gives 25, and 4 of 200 (0.02) gives 18.
        /// </summary>
        private void RenderWithTags(DataTable dt, int total) {

            FD.Blocks.Clear();
            BrushConverter bc = new BrushConverter();
            Brush foreGround = (Brush)bc.ConvertFromString("#ffffffff");

            if (dt != null && dt.Rows.Count > 0) {

                Paragraph p = null;
                int eachLineCount = 20;
                int lineIdx = -1;
                //一行行，一个标签一个标签的添加，添加到paragraph
                bool bigNewLine = true;
                bool midNewLine = true;
                for (int i = 0; i < dt.Rows.Count; i++) {
                    
                    lineIdx++;
                    // lineIdx starts at -1, so the first row opens a paragraph. After 20 tags it
                    // wraps to 0 and a new paragraph begins.
                    if (lineIdx >= eachLineCount || lineIdx == 0) {
                        lineIdx = 0;
                        p = new Paragraph();
                        p.Margin = new Thickness(10);
                        FD.Blocks.Add(p);
                    }

                    DataRow row = dt.Rows[i];
                    string tag = (string)row["tag"];
                    long totalCount = (long)row["total_count"];

                    Hyperlink hyperlink = new Hyperlink(new Run(tag));
                    double rate = totalCount*1.0f/total;
                    if (rate >= 0.1f) {
                        hyperlink.FontSize = 40;
                    }
                    else if (rate > 0.03f) {
                        hyperlink.FontSize = 25;
                        // Only the first medium-sized tag gets blank lines before it. The count
                        // restarts there, so the paragraph takes 20 tags counting this one.
                        if (bigNewLine) {
                            bigNewLine = false;
                            AddNewLine(p);
                            lineIdx = 0;
                        }
                    } else {
                        hyperlink.FontSize = 18;
                        // The same happens for the first small tag.
                        if (midNewLine) {
                            midNewLine = false;
                            AddNewLine(p);
                            lineIdx = 0;
                        }
                    }
                    hyperlink.Foreground = foreGround;
                    hyperlink.Click += OnTagClick;
                    hyperlink.TextDecorations = null;

                    if (p != null) {
                        p.Inlines.Add(hyperlink);
                        p.Inlines.Add(new Run("    "));
                    }
                }
            }
        }

        private void AddNewLine(Paragraph p) {
            if (p != null) {
                // Two line breaks leave a visible gap before a new size band.
                p.Inlines.Add(new Run("\r\n\r\n"));
            }
        }


        private void OnTagClick(object sender, RoutedEventArgs e)
        {
            // Searches with the link's displayed text, since these links carry no Tag. Outside a
            // MainWindow the click does nothing.
            string text = ViewUtil.GetHyperLinkText((Hyperlink)sender);
            System.Windows.Window win = System.Windows.Window.GetWindow(this);
            if (win is MainWindow) {
                ((MainWindow)win).Search(text);
            }
        }

        private MainWindow GetMainWindow() {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window is MainWindow) {
                return (MainWindow) window;
            }
            // Null when the page is not hosted in a MainWindow.
            return null;
        }

        private void SyncTagAtBg()
        {
            //哈希表统计所有的标签，并输出到数据库
            DataTable dt = DbManager.GetInstance().getImageTable().QueryAllTag();
            // Counts every occurrence, so a tag on 3 images gets 3. Rows whose tags split to null
            // are skipped.
            Dictionary<string, int> tagDictionary = new Dictionary<string, int>();
            if (dt != null && dt.Rows !=null && dt.Rows.Count > 0) {
                foreach (DataRow row in dt.Rows) {
                    string tags = (string) row["tags"];
                    string[] tagArr = TagImageHelper.TagStringSplit(tags);
                    if (tagArr == null) {
                        continue;
                    }
                    foreach (string tag in tagArr) {
                        if (tagDictionary.ContainsKey(tag)) {
                            tagDictionary[tag] = tagDictionary[tag] + 1;
                        }
                        else {
                            tagDictionary[tag] = 1;
                        }  
                    }
                }
            }

            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();
            foreach (string tag in tagDictionary.Keys) {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d["tag"] = tag;
                d["total_count"] = tagDictionary[tag];
                dataList.Add(d);
            }

            // The table is emptied and refilled with the fresh counts, so tags no longer on any
            // image disappear.
            DbManager.GetInstance().getTagTable().DeleteAll();
            DbManager.GetInstance().getTagTable().InsertBatch(dataList, false);
        }  
    }
}
