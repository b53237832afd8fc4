/*
 * Header for one tab. Title reads and writes the shown text, OnTabSelected and OnTabUnSelected
 * switch it between bold and normal, and OnCloseClick raises CloseTabDelegate with the title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoSearch.ui
{
    public delegate void delCloseTab(string title, EventArgs e);

    /// <summary>
    /// A tab's header: its title, bold while selected, and the × that closes it.
    /// </summary>
    public partial class TabHeader : UserControl
    {
        public event delCloseTab CloseTabDelegate;

        public TabHeader()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return TitleText.Text; }
            set { TitleText.Text = value; }
        }

        public void OnTabSelected()
        {
            TitleText.FontWeight = FontWeights.Bold;
        }

        public void OnTabUnSelected()
        {
            TitleText.FontWeight = FontWeights.Normal;
        }

        private void OnCloseClick(object sender, MouseButtonEventArgs e)
        {
            if (CloseTabDelegate != null)
            {
                CloseTabDelegate(Title, e);
            }
            // Marked as handled so that the mouse event stops bubbling to the elements that
            // contain the header.
            e.Handled = true;
        }
    }
}
