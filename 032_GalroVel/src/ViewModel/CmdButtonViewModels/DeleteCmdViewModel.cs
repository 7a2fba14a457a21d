/*
 * Delete button, enabled only while the navigator's current folder has at least one entry, which
 * on click sends WzBGTCommand.Delete to the navigator.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DeleteCmdViewModel : CmdBaseViewModel
    {
        public DeleteCmdViewModel()
        {
            Content = Resources.CMD_DELETE_CONTENT;
            Description = Resources.CMD_DELETE_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // A folder with 0 entries disables the button; ListViewNavigator must be set first.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.DoAction(WzBGTCommand.Delete);
        }
    }
}
