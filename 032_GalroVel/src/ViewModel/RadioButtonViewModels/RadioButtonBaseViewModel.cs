using System.Reflection;
using GalroVel.Commands;
using GalroVel.Model.ControlModel;

namespace GalroVel.ViewModel.RadioButtonViewModels
{
    // -----------------------------------------------------
    // Class: RadioButtonBaseViewModel
    // -----------------------------------------------------
    /// <summary>
    /// Implements radio button base.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class RadioButtonBaseViewModel : ToggleButtonBaseModel
    {
        #region Private Members

        private WzBGTCommand _command;
        private bool _isVisible;
        private bool _isArrowButtonVisible;
        private bool _showFilesLastAccessed;
        private bool _isTopDividerVisible;
        private readonly ModelCommand _clickArrowCommand;
        private readonly ModelCommand _radioButtonCommand;

        #endregion

        #region Events

        public event NotifyActionEventHandler NotifyActionEvent;

        public event RadioButtonCheckedEventHandler RadioButtonCheckedEvent;

        #endregion

        #region Constructors

        /// <summary>
        /// Both commands are built once here, so ClickArrowCommand and RadioButtonCommand are never
        /// null after construction. Subclasses change behaviour only by overriding the four
        /// protected methods these commands call.
        /// </summary>
        public RadioButtonBaseViewModel()
        {
            _clickArrowCommand = new ModelCommand(ExecuteClickArrowCommand, CanExecuteClickArrowCommand);
            _radioButtonCommand = new ModelCommand(ExecuteRadioButtonCommand, CanExecuteRadioButtonCommand);
            // Hooks the base model's NotifyEvent so that each notification from this button can
            // re-announce its action while it is checked.
            NotifyEvent += FileCleaningActionChanged;
        }

        #endregion

        #region Public properties

        [Obfuscation(Exclude = true)]
        public WzBGTCommand Command
        {
            get { return _command; }
            set
            {
                // Assigning the same command again raises no change notification.
                if (_command != value)
                {
                    _command = value;
                    Notify("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        [Obfuscation(Exclude = true)]
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Setting an unchanged value raises no notification; the other property setters in
                // this class follow the same rule.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    Notify("IsVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is arrow button visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is arrow button visible; otherwise, <c>false</c>.
        /// </value>
        [Obfuscation(Exclude = true)]
        public bool IsArrowButtonVisible
        {
            get { return _isArrowButtonVisible; }
            set
            {
                if (_isArrowButtonVisible != value)
                {
                    _isArrowButtonVisible = value;
                    Notify("IsArrowButtonVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is top divider visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is top divider visible; otherwise, <c>false</c>.
        /// </value>
        [Obfuscation(Exclude = true)]
        public bool IsTopDividerVisible
        {
            get { return _isTopDividerVisible; }
            set
            {
                if (_isTopDividerVisible != value)
                {
                    _isTopDividerVisible = value;
                    Notify("IsTopDividerVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a valeu indicating whether [show files last accessed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show files last accessed]; otherwise, <c>false</c>.
        /// </value>
        [Obfuscation(Exclude = true)]
        public bool ShowFilesLastAccessed
        {
            get { return _showFilesLastAccessed; }
            set
            {
                if (_showFilesLastAccessed != value)
                {
                    _showFilesLastAccessed = value;
                    Notify("ShowFilesLastAccessed");
                }
            }
        }

        /// <summary>
        /// Gets the click arrow command.
        /// </summary>
        /// <value>
        /// The click arrow command.
        /// </value>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickArrowCommand
        {
            get { return _clickArrowCommand; }
        }

        /// <summary>
        /// Gets the radio button command.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand RadioButtonCommand
        {
            get { return _radioButtonCommand; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Determines whether this instance [can execute click arrow] the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute click arrow] the specified argument; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanExecuteClickArrowCommand(object arg)
        {
            // Disabled by default, so an arrow button does nothing unless a subclass overrides
            // this to return true.
            return false;
        }

        /// <summary>
        /// Executes the click arrow command.
        /// </summary>
        /// <param name="arg">The argument.</param>
        protected virtual void ExecuteClickArrowCommand(object arg)
        {
        }

        /// <summary>
        /// Determines whether this instance [can execute radio button command] the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute radio button command] the specified argument; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanExecuteRadioButtonCommand(object arg)
        {
            // The radio button itself is enabled by default, regardless of list contents.
            return true;
        }

        /// <summary>
        /// Executes the radio button command.
        /// </summary>
        /// <param name="arg">The argument.</param>
        protected virtual void ExecuteRadioButtonCommand(object arg)
        {
            // Listeners receive whatever Command currently holds. It is not checked, so an unset
            // Command is passed as is.
            if (RadioButtonCheckedEvent != null)
            {
                RadioButtonCheckedEvent(Command);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Handles the Changed event of the FileCleaningAction control.
        /// </summary>
        private void FileCleaningActionChanged()
        {
            // Only the checked button reports its action, so unchecked buttons in the same group
            // stay silent when they notify.
            if (IsChecked)
            {
                if (NotifyActionEvent != null)
                {
                    NotifyActionEvent(Command);
                }
            }
        }

        #endregion

        #region Delegate defines

        public delegate void NotifyActionEventHandler(WzBGTCommand command);

        public delegate void RadioButtonCheckedEventHandler(WzBGTCommand command);

        #endregion
    }
}
