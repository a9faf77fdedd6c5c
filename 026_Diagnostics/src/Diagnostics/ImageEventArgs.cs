/*
 * Builds the AUTOreset console command, which changes either the auto-reset flag or the auto-reset
 * interval on the profiler object and then prints a summary of both. ToggleToolbox applies at most
 * one change per call and then calls PublishDirectory for the summary, so a call with no arguments
 * only reports.
 */
using System;
using PRIRORA.CmdInterp;

namespace Diagnostics
{
    /// <summary>
    /// Sets profiler auto-reset mode and duration. A command.
    /// </summary>
    internal sealed class ImageEventArgs
    {
        /// <summary>
        /// On or off. An optional argument.
        /// </summary>
        private const string ResetModeArg = "mode";

        private const string ResetModeOn = "on";
        private const string ResetModeOff = "off";

        /// <summary>
        /// Expands to the text "on" or "off", which is shared by the argument help and the
        /// invalid-mode message.
        /// </summary>
        private const string OptionsError = "\"" + ResetModeOn + "\" or \"" + ResetModeOff + "\"";

        /// <summary>
        /// Auto-reset duration in seconds. A switch argument.
        /// </summary>
        private const string ResetDurationArg = "duration";

        public ImageEventArgs(PcitureToken workTimeProfiler)
        {
            _profiler = workTimeProfiler;

            this.Cmd = new Cmd(
                "AUTOreset",
                "Configures auto-resetting of Dispatcher profiling; provide no arguments to see a summary.",
                ToggleToolbox,
                new OptionalArgument(ResetModeArg, "Set the profiler reset mode to {0}.", OptionsError),
                new SwitchValueArgument('d', ResetDurationArg, "Set the duration (in seconds) between auto-resets.")
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void ToggleToolbox(UserArgumentValues userArgVals)
        {
            string mode;
            int duration;

            if (userArgVals.GetValueForArgument(ResetModeArg, out mode))
            {
                // Lower-casing lets ON or Off match; an unrecognised value prints the error and
                // returns before the summary is printed.
                switch (mode.ToLower())
                {
                    case ResetModeOn:
                        _profiler.PublishDirectory = true;
                        break;

                    case ResetModeOff:
                        _profiler.PublishDirectory = false;
                        break;

                    default:
                        Console.WriteLine("Invalid mode \"{0}\"; enter {1}", mode, OptionsError);
                        return;
                }
            }
            else if (userArgVals.GetInt32ValueForArgument(ResetDurationArg, out duration))
            {
                // This branch is reached only when no mode was given, so the mode wins if both
                // arguments appear; e.g. -d 90 sets an interval of 00:01:30.
                _profiler.ReduceStore = TimeSpan.FromSeconds(duration);
            }

            PublishDirectory();
        }

        private void PublishDirectory()
        {
            Console.WriteLine("Auto-resetting is {0}.", _profiler.PublishDirectory ? "enabled" : "disabled");
            Console.WriteLine("Auto-reset duration is {0}.", _profiler.ReduceStore);

            // The time until the next auto-reset is shown only while auto-resetting is enabled.
            if (_profiler.PublishDirectory)
            {
                Console.WriteLine("Next auto-reset is in {0}.", _profiler.SplitBuilder);
            }
        }

        private readonly PcitureToken _profiler;
    }
}
