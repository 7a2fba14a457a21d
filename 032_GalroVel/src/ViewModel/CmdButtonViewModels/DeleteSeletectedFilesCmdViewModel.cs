/*
 * Button for deleting selected files; on click it sends WzBGTCommand.Recycle to the navigator
 * rather than Delete.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DeleteSeletectedFilesCmdViewModel : CmdBaseViewModel
    {
        public DeleteSeletectedFilesCmdViewModel()
        {
            Content = Resources.CMD_DELETE_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_DELETE_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // For the two deduper tool types the list selection decides: 0 selected items disables
            // the button even when the folder has entries.
            if ((ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper) || (ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper))
            {
                if (BGTViewModels != null)
                {
                    // Without BGTViewModels this branch is skipped and the folder check below
                    // applies instead.
                    return BGTViewModels.ListViewModel.SelectedItems.Count > 0;
                }
            }
            // Other tool types use the entry count alone, so 1 entry enables the button whatever
            // is selected.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.DoAction(WzBGTCommand.Recycle);
        }
    }
}
