/*
 * Base for the view models: Notify raises PropertyChanged for the named property and does nothing
 * when no one listens.
 */
using System.ComponentModel;

namespace RecipientDirectoryDialog.ViewModel
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
