using System.ComponentModel;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    /// <summary>
    /// INotifyPropertyChanged base of the pane's model objects.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread.
        /// </summary>
        protected virtual void Notify(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
