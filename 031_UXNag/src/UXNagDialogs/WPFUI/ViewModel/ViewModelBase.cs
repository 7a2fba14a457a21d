/*
 * Base for the view models: Notify raises PropertyChanged with the given name and does nothing
 * when no handler is attached.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Dispatcher Dispatcher { get; set; }
    }
}
