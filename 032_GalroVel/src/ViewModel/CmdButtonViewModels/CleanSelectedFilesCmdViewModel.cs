/*
 * Button view model that takes its label from resource strings. It hands both its enabled check
 * and its click to the ListViewNavigator's clean-selected-files members, so ListViewNavigator must
 * be assigned before the command is evaluated.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class CleanSelectedFilesCmdViewModel : CmdBaseViewModel
    {
        public CleanSelectedFilesCmdViewModel()
        {
            Content = Resources.CMD_CLEAN_SELECTED_FILES_CONTENT;
            Description = Resources.CMD_CLEAN_SELECTED_FILES_DESCRIPTION;
        }

        protected override bool CanExecute(object arg)
        {
            return ListViewNavigator.CanExecuteCleanSelectedFiles();
        }

        protected override void ExecuteAction(object obj)
        {
            ListViewNavigator.ClickCleanSelectedFiles();
        }
    }
}
