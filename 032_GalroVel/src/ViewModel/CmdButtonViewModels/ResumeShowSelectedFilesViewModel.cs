/*
 * Button that on click asks the navigator to resume showing selected files. It is enabled only
 * while the navigator reports that ignored files alone are shown.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ResumeShowSelectedFilesViewModel : CmdBaseViewModel
    {
        public ResumeShowSelectedFilesViewModel()
        {
            Content = Resources.CMD_RESUME_SHOW_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_RESUME_SHOW_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // When the navigator is not showing only ignored files, the button is disabled
            // whatever the folder or selection holds.
            if (ListViewNavigator.GetShowIgnoredFilesOnly())
            {
                // For deduper tool types with BGTViewModels set, the selection count decides, e.g.
                // 0 selected items disables it.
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
            ListViewNavigator.ClickResumeShowingSelectedFiles();
        }
    }
}
