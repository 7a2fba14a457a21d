/*
 * ICommand adapter: Execute calls the stored action, and CanExecute calls the optional predicate.
 */
using System;
using System.Windows.Input;

namespace GalroVel.Commands
{
    /// <summary>
    /// ICommand built from two delegates; WPF re-queries CanExecute through
    /// CommandManager.RequerySuggested.
    /// </summary>
    public class ModelCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecute;

        public ModelCommand(Action<object> executeAction, Func<object, bool> canExecute = null)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // RequerySuggested keeps only weak references to handlers, so a subscriber that is not
            // referenced elsewhere can be collected.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }
    }
}
