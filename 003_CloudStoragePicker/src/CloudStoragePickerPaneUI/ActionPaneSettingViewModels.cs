using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A settings page of the action pane (V225's and V230's convert, PDF, resize, encrypt and remove pages): it
    /// slides in when made; Save turns the page's switch on (if it has one) and Back leaves it as it was, both
    /// sliding back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ActionPaneSettingViewModelCore : ActionPaneViewModelCore
    {
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        // The page's switch, kept untyped so the view model loads where WPF is absent (tests).
        private readonly object _switchButton;

        protected ActionPaneSettingViewModelCore(IntPtr owner, IActionPaneCallback host, Action<bool> adjustPaneCursor, bool isAnimation,
            Action<bool, EventHandler, bool> slideAnimation, object switchButton)
            : base(owner, host, adjustPaneCursor, isAnimation)
        {
            _slideAnimation = slideAnimation;
            _switchButton = switchButton;
            _slideAnimation(isAnimation, null, true);
        }

        public override void ClickBackButtonAction()
        {
            BackToRoot();
        }

        public virtual void ClickSaveButtonAction()
        {
            if (_switchButton != null)
                TurnOn(_switchButton);
            BackToRoot();
        }

        private static void TurnOn(object toggle)
        {
            ((ToggleButton)toggle).IsChecked = true;
        }

        protected void BackToRoot()
        {
            if (HasNavigationService)
                _slideAnimation(IsAnimated, GoBack, false);
        }
    }

    /// <summary>
    /// A settings page with the version's own command model (TCommands, made on first use).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneSettingViewModelCore<TCommands> : ActionPaneSettingViewModelCore where TCommands : class
    {
        private readonly Func<ActionPaneSettingViewModelCore<TCommands>, TCommands> _makeCommands;
        private TCommands _viewModelCommands;

        protected ActionPaneSettingViewModelCore(IntPtr owner, IActionPaneCallback host, Action<bool> adjustPaneCursor, bool isAnimation,
            Action<bool, EventHandler, bool> slideAnimation, object switchButton, Func<ActionPaneSettingViewModelCore<TCommands>, TCommands> makeCommands)
            : base(owner, host, adjustPaneCursor, isAnimation, slideAnimation, switchButton)
        {
            _makeCommands = makeCommands;
        }

        [Obfuscation(Exclude = true)]
        public TCommands ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = _makeCommands(this)); }
        }
    }

    /// <summary>
    /// The Cancel and Save commands of a settings page that has no command model of its own (V225's and V230's
    /// resize page): Cancel runs the page's back action, Save its save action.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneSettingViewCommandModel : CommandModelBase
    {
        public ActionPaneSettingViewCommandModel(ActionPaneSettingViewModelCore viewModel)
            : base(viewModel)
        {
            ClickCancelButtonCommand = new ModelCommand(parameter => viewModel.ClickBackButtonAction());
            ClickSaveButtonCommand = new ModelCommand(parameter => viewModel.ClickSaveButtonAction());
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand { get; private set; }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand { get; private set; }
    }

    /// <summary>
    /// The encryption settings page: the encryption method starts as the host reports it; Save hands the chosen
    /// method to the host and turns the Encrypt switch on, Back leaves both as they were.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneEncryptSettingViewModelCore<TCommands> : ActionPaneSettingViewModelCore<TCommands> where TCommands : class
    {
        private readonly Action<int> _saveMethod;
        private int _encryptionMethod;

        protected ActionPaneEncryptSettingViewModelCore(IntPtr owner, IActionPaneCallback host, Action<bool> adjustPaneCursor, bool isAnimation,
            Action<bool, EventHandler, bool> slideAnimation, object encryptButton, int encryptionMethod, Action<int> saveMethod,
            Func<ActionPaneSettingViewModelCore<TCommands>, TCommands> makeCommands)
            : base(owner, host, adjustPaneCursor, isAnimation, slideAnimation, encryptButton, makeCommands)
        {
            _encryptionMethod = encryptionMethod;
            _saveMethod = saveMethod;
        }

        [Obfuscation(Exclude = true)]
        public int EncryptionMethod
        {
            get { return _encryptionMethod; }
            set
            {
                _encryptionMethod = value;
                Notify("EncryptionMethod");
            }
        }

        public override void ClickSaveButtonAction()
        {
            _saveMethod(_encryptionMethod);
            base.ClickSaveButtonAction();
        }
    }

    /// <summary>
    /// The remove-personal-data settings page: remove all properties, or only the ones checked in the list
    /// (display name and property id, as the page's resources give them). Checking a property chooses "only the
    /// checked ones"; Select all checks every property, or clears them when all are checked already. Save keeps
    /// the choice, Back restores the one the page opened with.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneRemoveSettingViewModelCore<TCommands> : ActionPaneSettingViewModelCore<TCommands> where TCommands : class
    {
        private readonly ObservableCollection<RemoveProperty> _properties;
        private bool _isRemoveAll = true;
        private bool _savedIsRemoveAll = true;
        private int[] _savedSelection = new int[0];

        protected ActionPaneRemoveSettingViewModelCore(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation,
            List<KeyValuePair<string, int>> properties, Func<ActionPaneSettingViewModelCore<TCommands>, TCommands> makeCommands)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, null, makeCommands)
        {
            _properties = new ObservableCollection<RemoveProperty>(properties.Select(p => new RemoveProperty(p.Key, p.Value)));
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

        public override void ClickSaveButtonAction()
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
