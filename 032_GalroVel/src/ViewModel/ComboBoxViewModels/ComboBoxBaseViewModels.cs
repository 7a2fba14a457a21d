using System.Reflection;
using GalroVel.Commands;
using GalroVel.Model;

namespace GalroVel.ViewModel.ComboBoxViewModels
{
    /// <summary>
    /// Implements the base class of the combobox models.
    /// </summary>
    [Obfuscation(Exclude=true, ApplyToMembers = true)]
    public class ComboBoxBaseViewModels : ModelBase
    {
        #region Public Members

        /// <summary>
        /// Assigned after construction and read by subclass CanExecute, so it must be set before
        /// the command is queried.
        /// </summary>
        public ListViewNavigator ListViewNavigator { get; set; }

        /// <summary>
        /// Dereferenced directly by subclass actions, so it must be set before any click.
        /// </summary>
        public IBGTViewModels BGTViewModels { get; set; }

        #endregion

        #region Private Members

        private string _content;
        private string _description;
        private readonly ModelCommand _clickCommand;

        #endregion

        public ComboBoxBaseViewModels()
        {
            // The command is created once and bound to the virtual pair below, so subclass
            // overrides take effect through ClickCommand.
            _clickCommand = new ModelCommand(ExecuteAction, CanExecute);
        }

        #region Public properties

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
        /// Gets the  click command.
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
            // A base item stays disabled until a subclass supplies its own test.
            return false;
        }

        /// <summary>
        /// Executes an action.
        /// </summary>
        /// <param name="obj">The control that submitted the command.</param>
        protected virtual void ExecuteAction(object obj)
        {
        }
        
        #endregion
    }
}
