// Stand-in for the AttachedCommandBehavior library (AttachedCommandBehavior), which cannot be had:
// only SimpleCommand, an ICommand run by two delegates, as 086, 089 and 090 create it.
using System;
using System.Windows.Input;

namespace AttachedCommandBehavior
{
    /// <summary>
    /// A command whose Execute and CanExecute are given as delegates.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        /// <summary>Decides whether the command can run; null means it always can.</summary>
        public Predicate<object> CanExecuteDelegate { get; set; }

        /// <summary>What the command does.</summary>
        public Action<object> ExecuteDelegate { get; set; }

        public bool CanExecute(object parameter)
        {
            return CanExecuteDelegate == null || CanExecuteDelegate(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            ExecuteDelegate?.Invoke(parameter);
        }
    }
}
