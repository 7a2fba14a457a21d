/*
 * Common base for checkbox view models, adding nothing to ToggleButtonBaseModel beyond an empty
 * constructor.
 */
using System.Reflection;
using GalroVel.Model.ControlModel;

namespace GalroVel.ViewModel.CheckBoxViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CheckBoxBaseViewModel : ToggleButtonBaseModel
    {
        public CheckBoxBaseViewModel()
        {
        }
    }
}
