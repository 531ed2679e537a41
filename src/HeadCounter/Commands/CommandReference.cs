/*
 * Wraps another ICommand held in the bindable Command dependency property and presents it as a
 * command of its own. CanExecute and Execute pass straight through to the wrapped command. When
 * Command is replaced, OnCommandChanged moves the handler that relays CanExecuteChanged from the
 * old command to the new one, so listeners only hear about the current command.
 */
namespace ZentaRen.HeadCounter.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    public class CommandReference : Freezable, ICommand
    {
        // Properties.
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Registering OnCommandChanged in the metadata keeps the relay wired even when the value
        /// arrives through a binding or SetValue, which bypass the CLR setter.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(OnCommandChanged));

        // Methods.
        public bool CanExecute(object parameter)
        {
            // With no wrapped command the reference reports that it cannot execute.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        // Events.
        public event EventHandler CanExecuteChanged;

        // Private methods.
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commandReference = d as CommandReference;

            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;

            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= commandReference.CommandCanExecuteChanged;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.CommandCanExecuteChanged;
            }
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                // Re-raised with this wrapper as sender rather than the wrapped command, passing
                // the original event args along.
                CanExecuteChanged(this, e);
            }
        }

        // Freezable overrides.
        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory to clone; it returns an empty instance and the
            // framework copies the property values into it.
            return new CommandReference();
        }
    }
}
