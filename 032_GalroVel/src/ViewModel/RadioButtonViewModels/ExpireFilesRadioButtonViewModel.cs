/*
 * Radio button view model whose arrow button is always enabled and, when clicked, raises
 * ClickExpireFileEvent with no arguments. Its checked state, radio-button command and reported
 * Command come unchanged from RadioButtonBaseViewModel.
 */
using System.Reflection;

namespace GalroVel.ViewModel.RadioButtonViewModels
{
    // -----------------------------------------------------
    // Class: ExpireFilesRadioButtonViewModel
    // -----------------------------------------------------
    /// <summary>
    /// Implements the Expire small file radio button.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ExpireFilesRadioButtonViewModel : RadioButtonBaseViewModel
    {
        /// <summary>
        /// Adds no setup of its own.
        /// </summary>
        public ExpireFilesRadioButtonViewModel()
        {

        }

        // -----------------------------------------------------
        // Class: ExpireFilesRadioButtonViewModel    CanExecuteClickArrowCommand
        // -----------------------------------------------------
        protected override bool CanExecuteClickArrowCommand(object arg)
        {
            // Returning true overrides the base default of false, so the arrow command stays
            // enabled whatever the state.
            return true;
        }

        // -----------------------------------------------------
        // Class: ExpireFilesRadioButtonViewModel    ExecuteClickArrowCommand
        // -----------------------------------------------------
        protected override void ExecuteClickArrowCommand(object arg)
        {
            // The null check means a click with no subscriber does nothing instead of throwing.
            if (ClickExpireFileEvent != null)
            {
                ClickExpireFileEvent();
            }
        }

        // -----------------------------------------------------
        // Delegate defines for:
        // -----------------------------------------------------
        public delegate void ClickExpireFileEventHandler();


        // -----------------------------------------------------
        // Event defines for:
        // -----------------------------------------------------
        public event ClickExpireFileEventHandler ClickExpireFileEvent;
    }
}
