// Stand-in for MvvmCross 5: commands (MvxCommand, MvxCommand<T>, MvxAsyncCommand<T>) as ICommand.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected static T Cast<T>(object parameter) => parameter == null ? default(T) : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();

        public override bool CanExecute(object parameter) => CanExecute();

        public void Execute() => Execute(null);

        public override void Execute(object parameter)
        {
            if (CanExecute())
                _execute();
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(Cast<T>(parameter));
        }
    }

    public interface IMvxAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);
    }

    public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// MvvmCross async commands by default report CanExecute false while an execution is still
        /// running. This stub keeps no running state, so a second Execute starts another run at
        /// once.
        /// </summary>
        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        public override async void Execute(object parameter) => await ExecuteAsync(Cast<T>(parameter));

        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? _execute(parameter) : Task.CompletedTask;
    }
}
