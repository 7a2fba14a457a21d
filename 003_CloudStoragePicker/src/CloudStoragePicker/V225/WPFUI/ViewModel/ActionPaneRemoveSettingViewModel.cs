using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using CloudStoragePicker.V225.WPFUI.Commands;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The remove-personal-data settings page: remove all properties, or only the ones checked in
    /// the list (display name and property id, as the page's resources give them). Checking a
    /// property chooses "only the checked ones"; Select all checks every property, or clears them
    /// when all are checked already. Save keeps the choice, Back restores the one the page opened
    /// with; both slide back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneRemoveSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPaneRemoveSettingViewCommandModel _viewModelCommands;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        private readonly ObservableCollection<RemoveProperty> _properties;
        private bool _isRemoveAll = true;
        private bool _savedIsRemoveAll = true;
        private int[] _savedSelection = new int[0];

        public ActionPaneRemoveSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, List<KeyValuePair<string, int>> properties)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _properties = new ObservableCollection<RemoveProperty>(properties.Select(p => new RemoveProperty(p.Key, p.Value)));
            _slideAnimation(isAnimation, null, true);
        }

        [Obfuscation(Exclude = true)]
        public ActionPaneRemoveSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneRemoveSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        [Obfuscation(Exclude = true)]
        public ObservableCollection<RemoveProperty> Properties
        {
            get { return _properties; }
        }

        [Obfuscation(Exclude = true)]
        public bool IsRemoveAll
        {
            get { return _isRemoveAll; }
            set
            {
                _isRemoveAll = value;
                Notify("IsRemoveAll");
            }
        }

        /// <summary>
        /// The ids of the checked properties.
        /// </summary>
        public int[] SelectedPropertyIds
        {
            get { return _properties.Where(p => p.IsChecked).Select(p => p.Id).ToArray(); }
        }

        public void ClickCheckBoxAction(object parameter)
        {
            var property = parameter as RemoveProperty;
            if (property != null && property.IsChecked)
                IsRemoveAll = false;
        }

        public void ClickSelecteAllButtonAction()
        {
            bool check = _properties.Any(p => !p.IsChecked);
            foreach (var property in _properties)
                property.IsChecked = check;
            if (check)
                IsRemoveAll = false;
        }

        public void ClickSaveButtonAction()
        {
            _savedIsRemoveAll = _isRemoveAll;
            _savedSelection = SelectedPropertyIds;
            BackToRoot();
        }

        public override void ClickBackButtonAction()
        {
            IsRemoveAll = _savedIsRemoveAll;
            foreach (var property in _properties)
                property.IsChecked = _savedSelection.Contains(property.Id);
            BackToRoot();
        }

        private void BackToRoot()
        {
            if (HasNavigationService)
                _slideAnimation(IsAnimated, GoBack, false);
        }

        /// <summary>
        /// One removable property of the list.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public class RemoveProperty : ViewModelBase
        {
            private bool _isChecked;

            public RemoveProperty(string name, int id)
            {
                Name = name;
                Id = id;
            }

            public string Name { get; private set; }

            public int Id { get; private set; }

            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    Notify("IsChecked");
                }
            }
        }
    }
}
