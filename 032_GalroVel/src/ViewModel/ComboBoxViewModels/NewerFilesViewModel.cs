/*
 * Combobox item labelled from the newer-files resource. On click it calls SelectByModifiyTime with
 * false, where OlderFilesViewModel passes true.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.ComboBoxViewModels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class NewerFilesViewModel : ComboBoxBaseViewModels
    {
        public NewerFilesViewModel()
        {
            Content = Resources.NEWER__FILES;
            Description = Resources.NEWER__FILES;
        }

        protected override bool CanExecute(object arg)
        {
            // Enabled only while the current folder has at least one entry.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            BGTViewModels.ListViewModel.SelectByModifiyTime(false);
        }
    }
}
