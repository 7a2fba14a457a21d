/*
 * Builds the list of file-size filter choices for a combo box from a group of dialog control
 * descriptors, adding one FileSizeFilterViewModel per recognised element code. It also keeps the
 * box's caption, visibility and selection state for binding. Choosing an item runs that item's
 * ClickCommand. After Init attaches to the files-visibility view model, each change of the
 * ignored-files-only setting updates the box's visibility and resets the filter to All through
 * SetDefaultFilter. Two private handlers apply the same reset for deduper tool types, when given a
 * wipe, delete or recycle command or when the chosen cleaning action is delete or recycle.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using GalroVel.Enums;
using GalroVel.Model.ControlModel;
using GalroVel.ViewModel;
using GalroVel.ViewModel.ComboBoxViewModels;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FileSizeFilterActionsViewModels : ControlBaseModel
    {
        private ObservableCollection<ComboBoxBaseViewModels> _comboBoxViewModels;
        private ComboBoxBaseViewModels _selectedModel;
        private string _comboBoxText;
        /// <summary>
        /// -1 means no item is selected; SetDefaultFilter later moves the registered instance to
        /// index 0.
        /// </summary>
        private int _selectedIndex = -1;
        private bool _isVisibility = true;
        private bool _enabled = true;

        public FileSizeFilterActionsViewModels(DlgControlsGroup dlgControlsGroup, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            CreateSizeFilterActionsViewModels(dlgControlsGroup);
        }
        [Obfuscation(Exclude = true)]
        public bool IsVisibility
        {
            get { return _isVisibility; }
            set
            {
                if (_isVisibility != value)
                {
                    _isVisibility = value;
                    Notify("IsVisibility");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public ObservableCollection<ComboBoxBaseViewModels> SizeFilterViewModels
        {
            get
            {
                // Created on first read so CreateSizeFilterActionsViewModels can fill it during
                // construction; every later read returns the same instance.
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
                // There is no equality check here, so even an unchanged caption raises a
                // notification.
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
                // Reassigning the current item is ignored, so its filter command is not rerun;
                // null clears the selection without running any command.
                if (this._selectedModel != value)
                {
                    this._selectedModel = value;
                    Notify("SelectedModel");
                    if (value != null)
                    {
                        // No list-selection handler is detached around the command, since this
                        // class never attaches one.
                        _selectedModel.ClickCommand.Execute(value);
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
        private void CreateSizeFilterActionsViewModels(DlgControlsGroup dlgControlsGroup)
        {
            foreach (DlgControl control in dlgControlsGroup.dlgControls)
            {
                // Each recognised code adds one filter item with its size class, and unknown codes
                // are skipped. Item order follows control order in the group, which matters
                // because SetDefaultFilter selects index 0.
                switch (control.elementId)
                {
                    case "FSFA":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.All) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFT":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Tiny) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFS":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Small) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFM":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Medium) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFL":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Large) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFH":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Huge) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    case "FSFG":
                        SizeFilterViewModels.Add(new FileSizeFilterViewModel(FileSizeFilterType.Gigantic) { ListViewNavigator = this.ListViewNavigator, BGTViewModels = BGTViewModels });
                        break;
                    default:
                        break;
                }
            }
        }
        public void Init()
        {
            // Without a files-visibility view model no handler is attached, so that setting never
            // changes visibility or resets the filter.
            if (this.BGTViewModels.FilesVisibilityViewModel != null)
            {
                this.BGTViewModels.FilesVisibilityViewModel.NotifyCmdButtonEvent += OnShowIgnoredFilesOnlyChanged;
            }
        }
        private void OnDoAction(WzBGTCommand cmd)
        {
            // The reset applies only to the Deduper and CannedDeduper tool types; any other tool
            // type leaves the filter as it is.
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper || this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {

                // Wipe, Delete and Recycle all trigger the reset, and other commands keep the
                // current filter. For example, Delete on a Deduper resets to All, while the same
                // command on another tool type changes nothing.
                if (cmd == WzBGTCommand.Wipe || cmd == WzBGTCommand.Delete || cmd == WzBGTCommand.Recycle)
                {
                    SetDefaultFilter();
                }
            }
        }
        private void ClickCleanSelectedFilesAction()
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper || this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {
                // The cleaning action is read from the radio-button view model at the moment of
                // the click rather than passed in.
                WzBGTCommand fileCleanAction = this.BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction;
                // Wipe is not among the triggering actions here; only Delete or Recycle resets the
                // filter.
                if (fileCleanAction == WzBGTCommand.Delete || fileCleanAction == WzBGTCommand.Recycle)
                {
                    SetDefaultFilter();
                }
            }
        }
        public void SetDefaultFilter()
        {
            // The reset acts on the instance registered in BGTViewModels, which need not be this
            // one, and is skipped when none is registered.
            if (this.BGTViewModels.FileSizeFilterActionsViewModel != null)
            {
                // The list is filtered first. Setting SelectedIndex afterwards only updates the
                // shown choice and raises a notification, without running an item's command. Index
                // 0 matches the All filter only when the group lists its FSFA control first.
                this.BGTViewModels.ListViewModel.FilterFilesBySize(FileSizeFilterType.All);
                this.BGTViewModels.FileSizeFilterActionsViewModel.SelectedIndex = 0;
            }
        }

        private void OnShowIgnoredFilesOnlyChanged()
        {
            // Visibility is the inverse of ShowIgnoredFilesOnly, and the filter is reset to All on
            // every change, whether the box is being shown or hidden.
            this.IsVisibility = !this.BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
            SetDefaultFilter();
        }
    }
}
