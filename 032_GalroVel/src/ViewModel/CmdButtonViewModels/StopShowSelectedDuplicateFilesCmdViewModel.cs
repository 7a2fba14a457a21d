/*
 * Button that on click asks the navigator to stop showing selected files. It shares its label
 * string with StopShowSelectedFilesCmdViewModel but uses its own description.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class StopShowSelectedDuplicateFilesCmdViewModel : CmdBaseViewModel
    {
        public StopShowSelectedDuplicateFilesCmdViewModel()
        {
            Content = Resources.CMD_STOP_SHOW_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_STOP_SHOW_SELECTED_DUPLICATE_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // The button is disabled unless the navigator's last-accessed flag is on.
            if (ListViewNavigator.GetShowFilesLastAccessed())
            {
                // For deduper tool types with BGTViewModels set, the selection count decides, so 0
                // selected items disables it even when the folder has entries.
                if ((ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper) || (ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper))
                {
                    if (BGTViewModels != null)
                    {
                        return BGTViewModels.ListViewModel.SelectedItems.Count > 0;
                    }
                }
                // Otherwise any entry in the current folder enables it.
                return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
            }
            return false;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.ClickStopShowingSelectedFiles();
        }
    }
}
