/*
 * Checkbox view model that inherits all state and behaviour from CheckBoxBaseViewModel unchanged.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CheckBoxViewModels
{

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class NotCombineCheckBoxViewModel : CheckBoxBaseViewModel
    {
        public NotCombineCheckBoxViewModel()
        {
        }
    }
}
