/*
 * A command that wraps an execute delegate and a can-execute delegate, both taking a sender and
 * DropCommandArgs. Without a can-execute delegate it never reports executable, and without an
 * execute delegate Execute does nothing.
 */
using System;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    public class DropCommand : ICommand
    {

        private readonly DropCommandExecuteDelegate _execute;
        private readonly DropCommandCanExecuteDelegate _canExecute;

        public DropCommand(DropCommandExecuteDelegate executeDelegate, DropCommandCanExecuteDelegate canExecuteDelegate)
        {
            _execute = executeDelegate;
            _canExecute = canExecuteDelegate;
        }

        public bool CanExecute(object sender, DropCommandArgs args)
        {
            return _canExecute != null && _canExecute(sender, args);
        }

        public void Execute(object sender, DropCommandArgs args)
        {
            _execute?.Invoke(sender, args);
        }

        /// <summary>
        /// Plain ICommand calls pass a null sender. Any parameter that is not a DropCommandArgs
        /// arrives as null.
        /// </summary>
        bool ICommand.CanExecute(object o)
        {
            return CanExecute(null, o as DropCommandArgs);
        }

        void ICommand.Execute(object o)
        {
            Execute(null, o as DropCommandArgs);
        }

        /// <summary>
        /// Change notifications come from CommandManager.RequerySuggested.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }

            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
