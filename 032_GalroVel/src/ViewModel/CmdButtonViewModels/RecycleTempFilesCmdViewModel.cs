/*
 * Temp-files recycle button that on click sends WzBGTCommand.Recycle to the navigator.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class RecycleTempFilesCmdViewModel : CmdBaseViewModel
    {
        public RecycleTempFilesCmdViewModel()
        {
            Content = Resources.CMD_RECYCLE_TEMP_FILES_CONTENT;
            Description = Resources.CMD_RECYCLE_TEMP_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // Always enabled, even with an empty folder, though the click still needs
            // ListViewNavigator to be set.
            return true;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.DoAction(WzBGTCommand.Recycle);
        }
    }
}
