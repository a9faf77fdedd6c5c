/*
 * Builds the AUTOreset interpreter command and applies its arguments to the AutoResetter passed in
 * at construction. The command's handler reads an optional mode or a -d duration, sets the
 * resetter's Enabled flag or ResetInterval, then prints the resulting state. With no arguments it
 * only prints the summary.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using System;

namespace Diagnostics
{
    /// <summary>
    /// Auto-resetter configuration commands.
    /// </summary>
    internal sealed class AutoResetterCommand
    {
        #region Private constants

        /// <summary>
        /// Serves both as the declared argument name and as the key for reading its value, so the
        /// two must stay the same.
        /// </summary>
        private const string ModeArg = "mode";

        private const string ModeDescriptor = "\"on\" or \"off\"";

        private const string DurationKeyword = "duration";

        #endregion


        #region Private data

        private readonly AutoResetter _autoResetter;

        private Cmd _cmd;

        #endregion


        #region Public constructors

        public AutoResetterCommand(AutoResetter autoResetter)
        {
            _autoResetter = autoResetter;

            Cmd = new Cmd(
                "AUTOreset",
                "Configures auto-resetting of Dispatcher profiling; provide no arguments to see a summary.",
                Interpreter,
                new OptionalArgument(ModeArg, "Set the profiler reset mode to {0}.", ModeDescriptor),
                new SwitchValueArgument('d', DurationKeyword, "Set the duration (in seconds) between auto-resets."));
        }

        #endregion


        #region Public properties

        /// <summary>
        /// The command that this command group evaluates.
        /// </summary>
        public Cmd Cmd
        {
            get { return _cmd; }
            private set { _cmd = value; }
        }
        #endregion


        #region Private methods

        private void Interpreter(UserArgumentValues argValues)
        {
            // Mode is checked first, and duration is read only in the else branch, so a command
            // giving both a mode and -d applies only the mode.
            if (argValues.GetValueForArgument(ModeArg, out string modeArg))
            {
                // Lower-casing lets "ON" or "Off" match the cases below.
                switch (modeArg.ToLower())
                {
                    case "on":
                        _autoResetter.Enabled = true;
                        break;
                    case "off":
                        _autoResetter.Enabled = false;
                        break;
                    default:
                        Console.WriteLine("Invalid mode \"{0}\"; enter {1}",
                            modeArg, ModeDescriptor);
                        // An unknown mode returns before DisplayState, so nothing is changed or
                        // printed beyond the error.
                        return;
                }
            }
            else if (argValues.GetInt32ValueForArgument(DurationKeyword, out int seconds))
            {
                // For example, -d 90 sets an interval of 00:01:30.
                _autoResetter.ResetInterval =
                    TimeSpan.FromSeconds(seconds);
            }

            DisplayState();
        }

        private void DisplayState()
        {
            Console.WriteLine($"Auto-resetting is {(_autoResetter.Enabled ? "enabled" : "disabled")}.");
            Console.WriteLine($"Auto-reset duration is {_autoResetter.ResetInterval}.");
            // The countdown is printed only while auto-resetting is enabled.
            if (_autoResetter.Enabled)
            {
                Console.WriteLine($"Next auto-reset is in {_autoResetter.TimeUntilReset}.");
            }
        }

        #endregion
    }
}
