/*
 * Wraps delegates as WPF ICommand objects. The plain form runs an Action and asks an optional
 * Func<bool> whether it may run, while the generic form casts the command parameter to T and is
 * always enabled. Both pass CanExecuteChanged subscriptions to CommandManager.RequerySuggested, so
 * WPF re-queries CanExecute on its own after input and focus changes.
 */
namespace ZentaRen.HeadCounter.Commands
{
    using System;
    using System.Windows.Input;

    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecuteMethod == null || _canExecuteMethod();
        }

        public void Execute(object parameter)
        {
            _executeMethod();
        }

        public event EventHandler CanExecuteChanged
        {
            // RequerySuggested holds handlers only weakly, so the subscriber must keep its handler
            // alive.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void RaiseCanExecuteChanged()
        {
            // This re-queries every command bound through CommandManager, not only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter of another type throws InvalidCastException, and a null parameter fails
            // when T is a value type.
            _executeMethod((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
