using System.ComponentModel;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the pane view models: property change notices and the Dispatcher of the view.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Not set here; whoever creates the view model assigns it.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }
    }
}
