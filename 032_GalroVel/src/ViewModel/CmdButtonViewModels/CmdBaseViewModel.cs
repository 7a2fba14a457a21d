using System.Reflection;
using GalroVel.Commands;
using GalroVel.Model;

namespace GalroVel.ViewModel.CmdButtonViewModels
{
    /// <summary>
    /// Base for command buttons. ListViewNavigator and BGTViewModels are assigned after
    /// construction and read by subclass CanExecute, so they must be set before the command is
    /// queried.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CmdBaseViewModel : ModelBase
    {
        #region Public Members

        public ListViewNavigator ListViewNavigator { get; set; }

        public IBGTViewModels BGTViewModels { get; set; }

        #endregion

        #region Private Members

        private bool _isVisibility;
        private string _content;
        private string _description;
        private readonly ModelCommand _clickCommand;
        
        #endregion

        public CmdBaseViewModel()
        {
            // Buttons start visible, so IsVisibility must be cleared explicitly to hide one.
            _isVisibility = true;
            // The command is created once and bound to the virtual pair below, so subclass
            // overrides take effect through ClickCommand.
            _clickCommand = new ModelCommand(ExecuteAction, CanExecute);
        }

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visibility.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visibility; otherwise, <c>false</c>.
        /// </value>
        [Obfuscation(Exclude = true)]
        public bool IsVisibility
        {
            get
            {
                return _isVisibility;
            }
            set
            {
                if (_isVisibility != value)
                {
                    _isVisibility = value;
                    Notify("IsVisibility");
                }
            }
        }
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        [Obfuscation(Exclude = true)]
        public string Content { get { return _content; } set { if (_content != value) { _content = value; Notify("Content"); } } }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Obfuscation(Exclude = true)]
        public string Description { get { return _description; } set { if (_description != value) { _description = value; Notify("Description"); } } }

        /// <summary>
        /// Gets the click command.
        /// </summary>
        /// <value>
        /// The click command.
        /// </value>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCommand
        {
            get { return _clickCommand; }
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Determines whether this instance [can execute] the specified object.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute] the specified object; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanExecute(object arg)
        {
            // A base button stays disabled until a subclass supplies its own test.
            return false;
        }

        /// <summary>
        /// Executes the action of the command.
        /// </summary>
        /// <param name="obj">The control that submitted the command.</param>
        protected virtual void ExecuteAction(object obj)
        {
        }

        #endregion
    }
}
