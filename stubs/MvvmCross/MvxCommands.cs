// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels: MvxCommand, MvxCommand<T>, MvxAsyncCommand): only what this project calls.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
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

    public class MvxCommand : MvxCommand<object>
    {
        public MvxCommand(Action execute) : base(parameter => execute())
        {
        }
    }

    // Execute starts the task and returns at once; the task runs on.
    public class MvxAsyncCommand : MvxCommand
    {
        private readonly Func<Task> _execute;

        public MvxAsyncCommand(Func<Task> execute) : base(() => execute())
        {
            _execute = execute;
        }

        public Task ExecuteAsync()
        {
            return _execute();
        }
    }
}
