/*
 * Builds the MONitor console command, which manages call monitors held by the profiler. It can
 * show one monitor's stack traces, register or deregister a monitor by method substring, clear all
 * monitors, or list the configured monitors. PublishDirectory checks the arguments in a fixed
 * order and handles only the first one present. Each action calls one member of the shared _calls
 * object and reports the outcome.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Monitors calls made by dispatcher ops.
    /// </summary>
    internal sealed class VectorStream
    {
        /// <summary>
        /// The partial method name whose monitoring data is displayed. An optional argument.
        /// </summary>
        private const string MonitorMethodArg = "method";

        /// <summary>
        /// The register monitor partial method name argument. A switch argument.
        /// </summary>
        private const string RegisterMonitorMethodArg = "register";

        /// <summary>
        /// The deregister monitor partial method name argument. A switch argument.
        /// </summary>
        private const string DeregisterMonitorMethodArg = "deregister";

        /// <summary>
        /// The clear flag. An optional flag argument.
        /// </summary>
        private const string ClearMonitorArg = "clear";

        public VectorStream(DispatcherProfiler profiler)
        {
            // Only this nested object is kept; all four actions and the summary go through it.
            _calls = profiler.OrderDeployment.PublishDirectory;

        	this.Cmd = new Cmd(
                "MONitor",
                "Configures monitoring of calls to be made by operations on the dispatcher queue; provide no arguments to see a summary.",
                PublishDirectory,
                new OptionalArgument(MonitorMethodArg, "Displays monitoring data for a given partial method name."),
                new SwitchValueArgument('r', RegisterMonitorMethodArg, "Registers monitoring of calls to methods containing given string."),
                new SwitchValueArgument('d', DeregisterMonitorMethodArg, "Deregisters monitoring of calls to methods containing given string."),
                new SwitchArgument('c', ClearMonitorArg, "Clear by deregistering all monitoring.")
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void PublishDirectory(UserArgumentValues userArgVals)
        {
            string methodSubstring;

            // The order of precedence is method, register, deregister, clear; e.g. giving both a
            // method name and -r only shows that method's data.
            if (userArgVals.GetValueForArgument(MonitorMethodArg, out methodSubstring))
            {
                SplitBuilder(methodSubstring);
                return;
            }

            if (userArgVals.GetValueForArgument(RegisterMonitorMethodArg, out methodSubstring))
            {
                CloseDevice(methodSubstring);
                return;
            }

            if (userArgVals.GetValueForArgument(DeregisterMonitorMethodArg, out methodSubstring))
            {
                DisposeToolbox(methodSubstring);
                return;
            }

            if (userArgVals.ArgumentIsPresent(ClearMonitorArg))
            {
                SortServer();
                return;
            }

            // With no recognised argument, the command falls back to the configuration summary.
            RemoveControl();
        }

        /// <summary>
        /// Prints a 30-character line of '=' that fences off the stack traces.
        /// </summary>
        private static void ReduceStore()
        {
            Console.WriteLine(new string('=', 30));
        }

        private void SplitBuilder(string methodSubstring)
        {
            QueueToken queue = _calls.AddComponent(methodSubstring);

            // A null result means no monitor matched the substring, and nothing else is printed.
            if (queue == null)
            {
                Console.WriteLine("Failed to find any monitor filtering by \"{0}\".", methodSubstring);
                return;
            }

            // The monitor itself is printed through its ToString before its stack traces.
            Console.WriteLine(queue);

            int i = 1;

            // Each trace is preceded by a separator and a number starting at 1, and one final
            // separator closes the list; e.g. two traces print separator, trace 1, separator,
            // trace 2, separator.
            foreach (var stackTrace in queue.PublishDirectory)
            {
                ReduceStore();
                Console.WriteLine("Stack trace number {0}:", i++);
                Console.WriteLine(stackTrace);
            }

            ReduceStore();
        }

        private void CloseDevice(string methodSubstring)
        {
            // The boolean result of AttachNode decides between the success and failure messages.
            if (_calls.AttachNode(methodSubstring))
            {
                Console.WriteLine("Registered operations-monitor for \"{0}\".", methodSubstring);
                return;
            }

            Console.WriteLine("Failed to register operations-monitor for \"{0}\".", methodSubstring);
        }

        private void DisposeToolbox(string methodSubstring)
        {
            // As with registration, the boolean result of ToggleToolbox picks the message.
            if (_calls.ToggleToolbox(methodSubstring))
            {
                Console.WriteLine("Deregistered operations-monitor for \"{0}\".", methodSubstring);
                return;
            }

            Console.WriteLine("Failed to deregister operations-monitor for \"{0}\".", methodSubstring);
        }

        private void SortServer()
        {
            // Clearing prints its message without checking any result.
            _calls.PublishDirectory();

            Console.WriteLine("Deregistered all operations-monitoring.");
        }

        private void RemoveControl()
        {
            Console.WriteLine("Operations-monitoring is configured as follows:");

            // Each configured monitor is printed on its own line through ToString; with none
            // configured, only the heading appears.
            foreach (var queue in _calls.FormatMenuItem)
            {
                Console.WriteLine(queue);
            }
        }

    	private readonly DiskSettings _calls;
    }
}
