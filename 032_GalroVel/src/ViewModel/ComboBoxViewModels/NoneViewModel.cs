/*
 * Combobox item that, on click, clears every selected item in the action list view, leaving the
 * list with no selection.
 */
using System.Reflection;
using GalroVel.Properties;

namespace GalroVel.ViewModel.ComboBoxViewModels
{
    /// <summary>
    /// Implements the none combobox model.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class NoneViewModel : ComboBoxBaseViewModels
    {
        public NoneViewModel()
        {
            Content = Resources.NONE;
            Description = Resources.NONE;
        }

        protected override bool CanExecute(object arg)
        {
            // Enabled only while the current folder has at least one entry.
            return ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count > 0;
        }

        protected override void ExecuteAction(object obj)
        {
            // Both BGTViewModels and ListViewNavigator must already be set for this click to run.
            BGTViewModels.ListViewModel.ActionListView.SelectedItems.Clear();
        }
    }
}
