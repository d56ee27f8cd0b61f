// Stands in for Prism (Prism.DryIoc.Forms): DelegateCommand, written from the app's calls.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, () => true)
        {
        }

        /// <summary>
        /// A null execute or canExecute is stored without a check, unlike Prism, which throws
        /// ArgumentNullException here.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        // Nothing in the app asks for a re-query, so the event is never raised.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute() => execute();

        public bool CanExecute() => canExecute();

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, _ => true)
        {
        }

        /// <summary>
        /// There is no null check here and no check that T is a reference or nullable type. Prism's
        /// constructor throws for both.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute(T parameter) => execute(parameter);

        public bool CanExecute(T parameter) => canExecute(parameter);

        void ICommand.Execute(object parameter) => Execute((T)parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute((T)parameter);
    }
}
