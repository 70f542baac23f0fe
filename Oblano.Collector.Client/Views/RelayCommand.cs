/*
 * Adapts a delegate to ICommand for binding: the command runs the delegate with the command
 * parameter and is always enabled.
 */
using System;
using System.Windows.Input;

namespace Oblano.Collector.Client.Views
{
    /// <summary>
    /// A command that runs the given action with the command's parameter.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Subscribers join CommandManager.RequerySuggested; as CanExecute is fixed at true, its
        /// requeries never change the control's state.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }
}
