using System.ComponentModel;
using System.Reflection;

namespace GalroVel
{
    /// <summary>
    /// Base of the models and view models: raises PropertyChanged by name.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
