/*
 * ICommand built from delegates. Execute calls the action, and CanExecute returns true when no
 * predicate was given. CanExecuteChanged fires only when the owner calls RaiseCanExecuteChanged,
 * so bound controls re-query only at those times.
 */
using System;
using System.Windows.Input;

namespace Fenvaza.Velox.VeloxSettings.MvvmBase
{
    public class Command : ICommand
    {
        private Action<object> execute;
        private Func<object, bool> canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null ? true : canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
