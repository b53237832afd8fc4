/*
 * A result dialog whose text is set through SetLabel. The close, confirm and cancel buttons all
 * close it, and the window can be dragged by pressing inside TitleBarGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoSearch.util;


namespace PhotoSearch {
	/// <summary>
	/// ExportResultDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class ExportResultDialog : Window {

		public ExportResultDialog() {
			InitializeComponent();
		}

		/// <summary>
		/// タイトルバー部分でマウス左ボタンのイベントが発生した場合、ウィンドウドラッグ処理を行う。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e ) {
			base.OnMouseLeftButtonDown( e );
			System.Windows.Point pos = e.GetPosition( TitleBarGrid );
			// The position is measured relative to TitleBarGrid, so this bounds check starts a
			// drag only for presses inside the title bar; a press at Y = -5 is above it and is
			// ignored.
			if ( e.LeftButton == MouseButtonState.Pressed && pos.X >= 0.0 && pos.X < TitleBarGrid.ActualWidth && pos.Y >= 0.0 && pos.Y < TitleBarGrid.ActualHeight ) {
				this.DragMove();
			}
		}

		private void OnCloseClick( object sender, RoutedEventArgs e ) {
			this.Close();
		}

		/// <summary>
		/// Confirm only closes the window and sets no DialogResult, the same as close and cancel.
		/// </summary>
		private void OnConfirmClick( object sender, RoutedEventArgs e ) {
			this.Close();
		}

		public void SetLabel( string v ) {
			Label.Content = v;
		}

		private void OnCancelClick( object sender, RoutedEventArgs e ) {
			this.Close();
		}
	}
}
