/*
 * Wraps two optional delegates as an ICommand: Execute runs the string handler first and then the
 * constructor action. CanExecute defers to an optional predicate, and RaiseCanExecuteChanged tells
 * listeners to query it again.
 */
using System;
using System.Windows.Input;

namespace DTDR_Next.vm
{
    public class OptionCommand : ICommand
    {
        private Action? _action;

        public OptionCommand(Action? action = null)
        {
            _action = action;
        }

        public Action<string> ExecuteHandler { get; set; }
        public Func<object, bool> CanExecuteHandler { get; set; }

        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChanged?.Invoke(this, null);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no CanExecuteHandler set, the command is always enabled.
            if (this.CanExecuteHandler == null)
                return true;
            else
                return CanExecuteHandler(parameter);
        }

        public void Execute(object parameter)
        {
            // The parameter must be a string or null; any other type makes the cast throw before
            // _action runs.
            ExecuteHandler?.Invoke((string)parameter);
            _action?.Invoke();
        }
    }

    /// <summary>
    /// 呼び出し側が使う名前: new DelegateCommand { ExecuteHandler = ... } で OptionCommand と同じ働きをする
    /// </summary>
    public class DelegateCommand : OptionCommand
    {
    }
}
