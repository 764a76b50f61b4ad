// Stand-in for DevExpress.Mvvm.AsyncCommand / AsyncCommand<T> / IAsyncCommand (DevExpress MVVM library):
// commands over Task-returning delegates that report IsExecuting and can be cancelled.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IAsyncCommand : IDelegateCommand
    {
        bool IsExecuting { get; }
        bool IsCancellationRequested { get; }
        CancellationTokenSource CancellationTokenSource { get; }
        ICommand CancelCommand { get; }
        Task ExecuteAsync(object parameter);
    }

    public class AsyncCommand<T> : IAsyncCommand, INotifyPropertyChanged
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;
        private bool isExecuting;

        public AsyncCommand(Func<T, Task> execute) : this(execute, null) { }

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            CancelCommand = new DelegateCommand(Cancel, () => IsExecuting && !IsCancellationRequested);
        }

        public event EventHandler CanExecuteChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>When false (default), the command cannot run again while it is executing.</summary>
        public bool AllowMultipleExecution { get; set; }

        public bool IsExecuting
        {
            get => isExecuting;
            private set
            {
                if (isExecuting == value) return;
                isExecuting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExecuting)));
                RaiseCanExecuteChanged();
            }
        }

        public CancellationTokenSource CancellationTokenSource { get; private set; }

        public bool IsCancellationRequested => CancellationTokenSource?.IsCancellationRequested ?? false;

        public ICommand CancelCommand { get; }

        public bool CanExecute(T parameter) => (AllowMultipleExecution || !IsExecuting) && (canExecute == null || canExecute(parameter));

        public async Task ExecuteAsync(T parameter)
        {
            if (!CanExecute(parameter))
                return;
            CancellationTokenSource = new CancellationTokenSource();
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

        public void Cancel()
        {
            CancellationTokenSource?.Cancel();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCancellationRequested)));
        }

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
