using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using System.Collections.Generic;
using System.Linq;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's remove-personal-data settings page: the properties (display text, id) the
    /// user may pick for removal, and which of them are picked.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRemoveSettingViewModel : CloudStoragePickerPaneUI.ActionPaneSettingViewModelCore<ActionPaneRemoveSettingViewCommandModel>
    {
        private readonly HashSet<int> _selected = new HashSet<int>();

        public ActionPaneRemoveSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, List<KeyValuePair<string, int>> propertyList)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, null, viewModel => new ActionPaneRemoveSettingViewCommandModel(viewModel))
        {
            PropertyList = propertyList;
        }

        public List<KeyValuePair<string, int>> PropertyList { get; private set; }

        /// <summary>
        /// Ids of the picked properties, in list order.
        /// </summary>
        public int[] SelectedProperties
        {
            get { return PropertyList.Where(p => _selected.Contains(p.Value)).Select(p => p.Value).ToArray(); }
        }

        public bool IsAllSelected
        {
            get { return PropertyList.Count > 0 && PropertyList.All(p => _selected.Contains(p.Value)); }
        }

        /// <summary>
        /// Picks or unpicks the property whose id (or list entry) the check box hands on.
        /// </summary>
        public void ClickCheckBoxAction(object parameter)
        {
            int id = parameter is KeyValuePair<string, int> ? ((KeyValuePair<string, int>)parameter).Value : Convert.ToInt32(parameter);
            if (!_selected.Remove(id))
                _selected.Add(id);
            Notify("SelectedProperties");
            Notify("IsAllSelected");
        }

        /// <summary>
        /// Picks every property, or none when all are picked already.
        /// </summary>
        public void ClickSelecteAllButtonAction()
        {
            if (IsAllSelected)
                _selected.Clear();
            else
                foreach (var p in PropertyList)
                    _selected.Add(p.Value);
            Notify("SelectedProperties");
            Notify("IsAllSelected");
        }
    }
}
