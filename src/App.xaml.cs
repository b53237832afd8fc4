/*
 * Registers logging handlers for unhandled exceptions from the UI dispatcher and from the app
 * domain, then starts the launcher from the constructor. During startup it stores the first
 * command-line argument in the application Properties under KEY_INPUT_FILE_NAME, where other code
 * can read it. It also holds shared static settings such as image sizes, data subpaths, the
 * database file name and accepted image extensions.
 */
using System;
using System.Linq;
using System.Windows;

using PhotoSearch.launcher;
using PhotoSearch.util;
using System.Diagnostics;

namespace PhotoSearch
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
    {
        // 定数
        public static string KEY_INPUT_FILE_NAME        = "inputFileName";

        // 共通
        public static int    SEARCH_IMAGE_HEIGHT        = 270;
        public static int    IMPORT_IMAGE_WIDTH         = 100;
        public static string IMG_SUB_PATH               = @"\data\image";
        public static string THUMB_SUB_PATH             = @"\data\thumbnail";
        public static string EXE_NAME                   = "zalnetra";
        public static string THUMB_FILE_EXT             = ".jpg";
        public static string MAIN_DB_NAME               = "tagimage.db";
        public static string[] ORIGIN_IMAGE_EXTS        = new string[] { ".jpg", ".jpeg", ".png" };
        public static int    WELCOME_TOP_TAG_COUNT      = 15;
        public static int    IMPORT_RESULT_COUNT        = 50;

		public App() {
			// Both handlers are registered before Launcher.onStartApp runs, so they are already in
			// place while it executes.
			DispatcherUnhandledException		+= new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);
			AppDomain.CurrentDomain.UnhandledException	+= new UnhandledExceptionEventHandler(UnhandledException);

			Launcher.onStartApp();
		}

		private void UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			// ExceptionObject is typed as object, and this cast assumes it holds an Exception.
			var ex = (Exception)e.ExceptionObject;
			LogUtil.E(string.Format("程序出现未处理异常(CurrentDomain)：{0}", ex.Message));
			LogUtil.E(string.Format("异常堆栈：{0}", ex.StackTrace));
		}

		private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
			LogUtil.E(string.Format("程序出现未处理异常(ui线程)：{0}", e.Exception.Message));
		}

		protected override void OnStartup(StartupEventArgs e) {
			// Only the first argument is kept: launching with "a.jpg b.jpg" stores "a.jpg" and
			// ignores the rest.
			if (e.Args != null && e.Args.Count() > 0) {
				LogUtil.I(string.Format("StartupEventArgs参数不为空：{0}", e.Args[0]));
				Properties[KEY_INPUT_FILE_NAME] = e.Args[0].ToString();
			} else {
				LogUtil.I(string.Format("StartupEventArgs参数为空"));
			}

			// Properties is filled before base.OnStartup raises the Startup event, so Startup
			// handlers can already read the input file name.
			base.OnStartup(e);
		}
	}
}
