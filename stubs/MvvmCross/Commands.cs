// Stand-in for MvvmCross commands (not served here): ICommand over an action or an async function,
// with an optional can-execute and RaiseCanExecuteChanged. An async command refuses a second
// execution while one runs, unless concurrent executions are allowed.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public abstract class MvxCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// This event holds its handlers strongly, whereas MvvmCross by default keeps
        /// CanExecuteChanged subscribers through weak references.
        /// </summary>
        public void RaiseCanExecuteChanged() => MvxMainThread.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        protected static T Cast<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => canExecute == null || canExecute();

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute();
            }
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => canExecute == null || canExecute(Cast<T>(parameter));

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(Cast<T>(parameter));
            }
        }
    }

    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool allowConcurrentExecutions;
        private int running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            this.allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => running > 0;

        public override bool CanExecute(object parameter)
            => (allowConcurrentExecutions || !IsRunning) && CanExecuteImpl(parameter);

        public override async void Execute(object parameter) => await ExecuteAsync(parameter);

        /// <summary>
        /// There is no cancellation token or Cancel here, unlike MvvmCross's async commands, which
        /// can pass a token to the function and cancel a running execution.
        /// </summary>
        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            System.Threading.Interlocked.Increment(ref running);
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteImpl(parameter);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref running);
                RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteImpl(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => canExecute == null || canExecute();

        protected override Task ExecuteImpl(object parameter) => execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => canExecute == null || canExecute(Cast<T>(parameter));

        protected override Task ExecuteImpl(object parameter) => execute(Cast<T>(parameter));
    }
}
