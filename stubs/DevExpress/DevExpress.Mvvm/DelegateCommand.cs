// Stand-in for DevExpress.Mvvm.DelegateCommand / DelegateCommand<T> (DevExpress MVVM library):
// ICommand over delegates with can-execute and an explicit CanExecuteChanged.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public abstract class CommandBase<T> : IDelegateCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        protected CommandBase(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raised only by RaiseCanExecuteChanged. DevExpress DelegateCommand by default also ties
        /// it to CommandManager.RequerySuggested, so here a bound control's enabled state refreshes
        /// only when the view model calls that method.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);

        public virtual void Execute(T parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(ConvertParameter(parameter));

        void ICommand.Execute(object parameter) => Execute(ConvertParameter(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        internal static T ConvertParameter(object parameter)
        {
            if (parameter == null)
                return default;
            if (parameter is T t)
                return t;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum && parameter is string s)
                return (T)Enum.Parse(type, s);
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(parameter.GetType()))
                return (T)converter.ConvertFrom(parameter);
            return (T)Convert.ChangeType(parameter, type);
        }
    }

    public class DelegateCommand : CommandBase<object>
    {
        public DelegateCommand(Action execute) : this(execute, null) { }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public void Execute() => Execute(null);

        public bool CanExecute() => CanExecute(null);
    }

    public class DelegateCommand<T> : CommandBase<T>
    {
        public DelegateCommand(Action<T> execute) : this(execute, null) { }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute) : base(execute, canExecute) { }
    }
}
