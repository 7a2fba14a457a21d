/*
 * Button that on click asks the navigator to stop showing selected files.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class StopShowSelectedFilesCmdViewModel : CmdBaseViewModel
    {
        public StopShowSelectedFilesCmdViewModel()
        {
            Content = Resources.CMD_STOP_SHOW_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_STOP_SHOW_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // Needs both the navigator's last-accessed flag and at least one folder entry; unlike
            // the duplicate-files variant, the selection is never checked.
            return ListViewNavigator.GetShowFilesLastAccessed() && ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.ClickStopShowingSelectedFiles();
        }
    }
}
