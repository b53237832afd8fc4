using System.IO;
using System.Reflection;
using PhotoSearch.component;
using PhotoSearch.db.sqlite;
using PhotoSearch.image;
using PhotoSearch.util;

namespace PhotoSearch.launcher
{
    /// <summary>
    /// The program's start-up, run from App's constructor before any window opens.
    /// </summary>
    class Launcher
    {
        public static void onStartApp()
        {
            Directory.CreateDirectory(PathUtil.GetAppDir() + App.IMG_SUB_PATH);
            Directory.CreateDirectory(PathUtil.GetAppDir() + App.THUMB_SUB_PATH);
            DbManager.GetInstance().Init();

            // Opening a tagged picture from Explorer starts this program with the file's path.
            if (!FileAssociation.IsAssociated(TagImage.EXT_WITH_DOT, App.EXE_NAME))
            {
                string exePath = Assembly.GetExecutingAssembly().Location;
                FileAssociation.Associate(TagImage.EXT_WITH_DOT, App.EXE_NAME, "猿图可搜索图片", null, exePath);
            }
        }
    }
}
