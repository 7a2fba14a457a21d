/*
 * Organize-selected-files button that on click calls the navigator's organize handler.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class OrgSelectedFilesCmdViewModel : CmdBaseViewModel
    {
        public OrgSelectedFilesCmdViewModel()
        {
            Content = Resources.CMD_ORGANIZE_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_ORGANIZE_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // Both conditions must hold: the && skips the entry count once the navigator's own
            // check is false, and an empty folder disables the button even when that check passes.
            return ListViewNavigator.CanExecuteOrganizeSelectedFiles() && ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.ClickOrganizeSelectedFiles();
        }
    }
}
