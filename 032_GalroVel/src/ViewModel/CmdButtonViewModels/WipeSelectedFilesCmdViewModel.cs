/*
 * Button for wiping selected files; on click it sends WzBGTCommand.Wipe to the navigator.
 */
using System.Linq;
using System.Reflection;
using GalroVel.Model;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class WipeSelectedFilesCmdViewModel : CmdBaseViewModel
    {
        public WipeSelectedFilesCmdViewModel()
        {
            // The label joins two resource strings with a single space between them.
            Content = string.Format("{0} {1}", Resources.CMD_WIPE_SELECTED_FILES_CONTENT, Resources.CK_LOCAL_NETWORK_ONLY);
            Description = Resources.CMD_WIPE_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // For deduper tool types the button needs a selected item of a particular type, not
            // just any selection.
            if ((ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper) || (ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper))
            {
                if (BGTViewModels != null)
                {
                    // Enabled only if at least one selected item is a BGTLocalFile; a selection
                    // holding only other item types disables it.
                    return BGTViewModels.ListViewModel.SelectedItems.Any(f => f is BGTLocalFile);
                }
            }
            // Other tool types, or a missing BGTViewModels, fall back to requiring at least one
            // folder entry.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.DoAction(WzBGTCommand.Wipe);
        }
    }
}
