/*
 * Combobox item labelled from the older-files resource. On click it calls SelectByModifiyTime with
 * true, where NewerFilesViewModel passes false.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.ComboBoxViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class OlderFilesViewModel : ComboBoxBaseViewModels
    {
        public OlderFilesViewModel()
        {
            Content = Resources.OLDER_FILES;
            Description = Resources.OLDER_FILES;
        }

        protected override bool CanExecute(object arg)
        {
            // Enabled only while the current folder has at least one entry.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            BGTViewModels.ListViewModel.SelectByModifiyTime(true);
        }
    }
}
