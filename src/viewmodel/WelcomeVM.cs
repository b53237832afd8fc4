/*
 * Holds the welcome page's total text and raises PropertyChanged for "Total" on every set, even
 * when the value is unchanged.
 */
using System.ComponentModel;

namespace PhotoSearch.viewmodel
{
    public class WelcomeVM : INotifyPropertyChanged
    {
        private string total;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Total
        {
            get { return total; }
            set
            {
                total = value;
                // With no subscribers the event is null, so it is checked before it is raised.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Total"));
                }
            }
        }
    }
}
