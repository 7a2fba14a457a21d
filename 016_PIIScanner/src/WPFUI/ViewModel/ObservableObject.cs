using System.ComponentModel;
using PIIScanner.WPFUI.Model;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Observable object.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// The Property Changed event for data binding.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Methods.

        /// <summary>
        /// When the property changed, this function will help to notify UI and also call OnPropertyChanged function.
        /// </summary>
        /// <param name="propertyName">The changed property</param>
        protected virtual void Notify(string propertyName)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a NullReferenceException. Handlers run on the calling thread.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));

            }
        }

        #endregion
    }
}
