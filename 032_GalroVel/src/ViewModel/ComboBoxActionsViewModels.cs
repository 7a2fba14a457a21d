/*
 * Turns a group of dialog control descriptors into a list of action items for a combo box, and
 * keeps the box's caption, visibility and selection state for binding. The constructor builds the
 * items once from the group. Init must then be called to attach two handlers. One hides the box
 * while only ignored files are shown, and the other restores the default caption whenever the
 * action list's selection changes. Choosing an item runs that item's ClickCommand, with the
 * selection-changed handler detached while the command runs.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Controls;
using GalroVel.Enums;
using GalroVel.Model.ControlModel;
using GalroVel.ViewModel;
using GalroVel.ViewModel.ComboBoxViewModels;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ComboBoxActionsViewModels : ControlBaseModel
    {
        private ObservableCollection<ComboBoxBaseViewModels> _comboBoxViewModels;
        private ComboBoxBaseViewModels _selectedModel;
        private string _comboBoxText;
        private string _defaultComboBoxText; // Используется для сброса на действие по умолчанию. Восстанавливается при смене вкладки
        /// <summary>
        /// -1 is the usual no-selection index for a combo box, so nothing counts as chosen until an
        /// index is set.
        /// </summary>
        private int _selectedIndex = -1;
        private bool _isVisibility = true;
        private bool _enabled = true;

        public ComboBoxActionsViewModels(DlgControlsGroup dlgControlsGroup, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            CreateComboBoxActionsViewModels(dlgControlsGroup);
        }
        [Obfuscation(Exclude = true)]
        public bool IsVisibility
        {
            get { return _isVisibility; }
            set
            {
                // The equality check keeps repeated assignments of the same value from raising a
                // change notification.
                if (_isVisibility != value)
                {
                    _isVisibility = value;
                    Notify("IsVisibility");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public ObservableCollection<ComboBoxBaseViewModels> ComboBoxViewModels
        {
            get
            {
                // Created on first read, so the constructor's call to
                // CreateComboBoxActionsViewModels can add to it through this property; every later
                // read returns the same collection instance.
                if (_comboBoxViewModels == null)
                {
                    _comboBoxViewModels = new ObservableCollection<ComboBoxBaseViewModels>();
                }
                return _comboBoxViewModels;
            }
        }
        [Obfuscation(Exclude = true)]
        public string ComboBoxText
        {
            get { return _comboBoxText; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // a notification, including a reset to the caption already shown.
                _comboBoxText = value;
                Notify("ComboBoxText");
            }
        }
        [Obfuscation(Exclude = true)]
        public ComboBoxBaseViewModels SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                // Assigning the item that is already selected does nothing, so its command is not
                // run twice; assigning null clears the selection and notifies but runs no command.
                if (this._selectedModel != value)
                {
                    this._selectedModel = value;
                    Notify("SelectedModel");
                    if (value != null)
                    {
                        // Временно отписываемся от события, чтобы выполнение команды не сбрасывало текст ComboBox
                        this.BGTViewModels.ListViewModel.ActionListView.SelectionChanged -= ActionListView_SelectionChanged;
                        // The command receives the chosen item itself as its parameter.
                        _selectedModel.ClickCommand.Execute(value);
                        // Reattached right after the command returns, so later selection changes
                        // in the action list reset the caption again.
                        this.BGTViewModels.ListViewModel.ActionListView.SelectionChanged += ActionListView_SelectionChanged;
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    Notify("SelectedIndex");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Notify("Enabled");
                }
            }
        }
        private void CreateComboBoxActionsViewModels(DlgControlsGroup dlgControlsGroup)
        {
            foreach (DlgControl control in dlgControlsGroup.dlgControls)
            {
                // Controls whose elementId matches no case are skipped, and items enter the
                // collection in the order their controls appear in the group.
                switch (control.elementId)
                {
                    case "AUSE":
                        ComboBoxText = Properties.Resources.AUTO_SELECT;
                        // The default caption comes from the same resource as the initial caption;
                        // if the group has no AUSE control both stay null, and the reset handler
                        // then sets the caption to null.
                        _defaultComboBoxText = ComboBoxText;
                        break;
                    case "OS":
                        ComboBoxViewModels.Add(new OlderFilesViewModel() { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "NS":
                        ComboBoxViewModels.Add(new NewerFilesViewModel() { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "NOSE":
                        ComboBoxViewModels.Add(new NoneViewModel() { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    default:
                        break;
                }
            }
        }
        public void Init()
        {
            // When there is no files-visibility view model, no visibility handler is attached.
            if (this.BGTViewModels.FilesVisibilityViewModel != null)
            {
                this.BGTViewModels.FilesVisibilityViewModel.NotifyCmdButtonEvent += OnShowIgnoredFilesOnlyChanged;
            }
            // The caption-reset handler is attached only when the action list view already exists
            // at the moment Init runs.
            if (this.BGTViewModels.ListViewModel.ActionListView != null)
                this.BGTViewModels.ListViewModel.ActionListView.SelectionChanged += ActionListView_SelectionChanged;
        }

        /// <summary>
        /// Сбрасываем при смене вкладки по умолчанию
        /// </summary>
        private void ActionListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxText = _defaultComboBoxText;
        }
        private void OnShowIgnoredFilesOnlyChanged()
        {
            // The box is hidden exactly while only ignored files are shown: ShowIgnoredFilesOnly
            // true gives IsVisibility false, and false gives true.
            this.IsVisibility = !this.BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
        }
    }
}
