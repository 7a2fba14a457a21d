/*
 * Restore button, enabled only while the current folder has at least one entry, which on click
 * sends WzBGTCommand.Resotre to the navigator.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class RestoreCmdViewModel : CmdBaseViewModel
    {
        public RestoreCmdViewModel()
        {
            Content = Resources.CMD_RESTORE_CONTENT;
            Description = Resources.CMD_RESTORE_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            // With 0 entries the button is disabled; ListViewNavigator must already be set.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.DoAction(WzBGTCommand.Resotre);
        }
    }
}
