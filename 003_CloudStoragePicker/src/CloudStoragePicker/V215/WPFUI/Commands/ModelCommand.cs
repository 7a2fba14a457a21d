using System;
using System.Windows.Input;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    public class ModelCommand : ICommand
    {
        private Action<object> _executeAction;
        private Func<object, bool> _canExecute;

        public ModelCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        /// <summary>
        /// canExecute must not be null, because it is called without a check.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        /// <summary>
        /// Relays to CommandManager.RequerySuggested, so WPF re-queries CanExecute by itself after
        /// input.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }
    }
}
