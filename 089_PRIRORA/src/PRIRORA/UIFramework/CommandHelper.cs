/*
 * Supplies one shared command whose CanExecute always returns false and whose Execute does
 * nothing, so controls bound to it stay disabled until another command replaces it.
 */
using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework
{
    public static class CommandHelper
    {
        public static readonly ICommand DoNothingCommand = new SimpleCommand { CanExecuteDelegate = CannotExecute, ExecuteDelegate = DoNothing };

        private static void DoNothing(object parameter)
        {
            
        }

        private static bool CannotExecute(object parameter)
        {
            return false;
        }
    }
}
