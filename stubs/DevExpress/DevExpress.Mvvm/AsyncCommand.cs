// Stand-in for DevExpress.Mvvm.AsyncCommand / AsyncCommand<T> / IAsyncCommand (DevExpress MVVM library):
// commands over Task-returning delegates that cannot start again while they are executing.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IAsyncCommand : IDelegateCommand
    {
        Task ExecuteAsync(object parameter);
    }

    public class AsyncCommand<T> : IAsyncCommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;
        private bool isExecuting;

        public AsyncCommand(Func<T, Task> execute) : this(execute, null) { }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Fires only from RaiseCanExecuteChanged or a change of IsExecuting. DevExpress by default
        /// also relays CommandManager.RequerySuggested, so there bound controls requery without
        /// this call.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// This is private here. In DevExpress, IsExecuting is public and the command also offers
        /// cancellation, which this stub lacks.
        /// </summary>
        private bool IsExecuting
        {
            get => isExecuting;
            set
            {
                if (isExecuting == value) return;
                isExecuting = value;
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>The command cannot run again while it is executing.</summary>
        public bool CanExecute(T parameter) => !IsExecuting && (canExecute == null || canExecute(parameter));

        public async Task ExecuteAsync(T parameter)
        {
            if (!CanExecute(parameter))
                return;
            IsExecuting = true;
            try
            {
                await execute(parameter);
            }
            finally
            {
                IsExecuting = false;
            }
        }

        Task IAsyncCommand.ExecuteAsync(object parameter) => ExecuteAsync(CommandBase<T>.ConvertParameter(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Starts the command without waiting for it.</summary>
        public async void Execute(T parameter) => await ExecuteAsync(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(CommandBase<T>.ConvertParameter(parameter));

        async void ICommand.Execute(object parameter) => await ExecuteAsync(CommandBase<T>.ConvertParameter(parameter));
    }

    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> execute) : this(execute, null) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }

        public Task ExecuteAsync() => ExecuteAsync(null);
    }
}
