using System.ComponentModel;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// INotifyPropertyChanged base of the panes' models and view models.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property on the calling thread.
        /// </summary>
        protected virtual void Notify(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
