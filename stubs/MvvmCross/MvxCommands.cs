// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels: MvxCommand, MvxCommand<T>, MvxAsyncCommand): only what this project calls.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public class MvxCommand : ICommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    public class MvxCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class MvxAsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public MvxAsyncCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        // Starts the task and returns at once; the task runs on.
        public void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter = null)
        {
            return _execute();
        }
    }
}
