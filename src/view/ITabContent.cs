using System;

namespace PhotoSearch.view
{
    public delegate void delClosed(ITabContent sender, EventArgs e);

    /// <summary>
    /// The content of one of MainWindow's tabs. A tab is found again by TabType plus TabName.
    /// </summary>
    public interface ITabContent
    {
        string TabName { get; }

        string TabType { get; }

        /// <summary>
        /// Called when the tab is closed, before it leaves the window.
        /// </summary>
        void OnClose();
    }
}
