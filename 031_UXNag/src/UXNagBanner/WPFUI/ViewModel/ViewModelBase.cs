/*
 * Base class for the view models that raises INotifyPropertyChanged events by property name and
 * carries a settable Dispatcher.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using UXNag.UXNagBanner.WPFUI.Controls;

namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string propertyName)
        {
            // With no subscribers the call is skipped. The name must match the property exactly
            // for bindings to refresh.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }


        public Dispatcher Dispatcher { get; set; }
    }


}
