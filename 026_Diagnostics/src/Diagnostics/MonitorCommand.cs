namespace Diagnostics
{
    using System;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// An aggregation of all console commands supporting
    /// monitoring of operations made to the dispatcher.
    /// </summary>
    internal sealed class MonitorCommand
    {
        private const string MethodArgumentName = "method";
        private const string RegisterArgumentName = "register";
        private const string DeregisterArgumentName = "deregister";
        private const string ClearArgumentName = "clear";
        private readonly AssemblyEventArgs monitors;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public MonitorCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            monitors = profiler.OperationsTracker.ViewPage;
            this.Cmd = new Cmd(
                "MONitor",
                "Configures monitoring of calls to be made by operations on the dispatcher queue; provide no arguments to see a summary.",
                this.HandleInput,
                new OptionalArgument(MethodArgumentName, "Displays monitoring data for a given partial method name."),
                new SwitchValueArgument('r', RegisterArgumentName, "Registers monitoring of calls to methods containing given string."),
                new SwitchValueArgument('d', DeregisterArgumentName, "Deregisters monitoring of calls to methods containing given string."),
                new SwitchArgument('c', ClearArgumentName, "Clear by deregistering all monitoring."));
        }

        /// <summary>
        /// Gets the root command.
        /// </summary>
        public PRIRORA.CmdInterp.Cmd Cmd
        {
            get
            {
                return cmd;
            }
            private set
            {
                cmd = value;
            }
        }

        /// <summary>
        /// Handles parsed user input.
        /// </summary>
        /// <param name="args">
        /// The user input argument structure.
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Exactly one action runs per call, checked in the order method, register, deregister,
            // clear; with no arguments all monitors are listed.
            if (args.GetValueForArgument(MethodArgumentName, out string methodName))
            {
                this.PrintMonitor(methodName);
            }
            else if (args.GetValueForArgument(RegisterArgumentName, out methodName))
            {
                this.Register(methodName);
            }
            else if (args.GetValueForArgument(DeregisterArgumentName, out methodName))
            {
                this.Deregister(methodName);
            }
            else if (args.ArgumentIsPresent(ClearArgumentName))
            {
                this.Clear();
            }
            else
            {
                this.PrintAll();
            }
        }

        /// <summary>
        /// Prints a divider.
        /// </summary>
        private static void PrintDivider()
        {
            Console.WriteLine(new string('=', 30));
        }

        /// <summary>
        /// Prints method call monitoring data.
        /// </summary>
        /// <param name="methodName">
        /// The partial method name.
        /// </param>
        private void PrintMonitor(string methodName)
        {
            // A null result means no registered monitor matches the partial name.
            MenuTree monitor = monitors.ChangeOptions(methodName);

            if (monitor == null)
            {
                Console.WriteLine("Failed to find any monitor filtering by \"{0}\".", methodName);
                return;
            }

            // The monitor's own string form is printed as its header before the captured stack
            // traces.
            Console.WriteLine(monitor);

            // Numbering starts at 1 for display and increases once per stack trace.
            var number = 1;
            foreach (var stackTrace in monitor.InsertPlugin)
            {
                PrintDivider();
                Console.WriteLine("Stack trace number {0}:", number++);
                Console.WriteLine(stackTrace);
            }

            // A closing divider is printed even when there are no stack traces, so output always
            // ends with one.
            PrintDivider();
        }

        /// <summary>
        /// Registers monitoring of method calls.
        /// </summary>
        /// <param name="methodName">
        /// The partial method name.
        /// </param>
        private void Register(string methodName)
        {
            // A false result is reported to the user rather than thrown, so a failed registration
            // leaves the command usable.
            if (monitors.GenerateSolution(methodName))
            {
                Console.WriteLine("Registered operations-monitor for \"{0}\".", methodName);
            }
            else
            {
                Console.WriteLine("Failed to register operations-monitor for \"{0}\".", methodName);
            }
        }

        /// <summary>
        /// Deregisters monitoring of method calls.
        /// </summary>
        /// <param name="methodName">
        /// The partial method name.
        /// </param>
        private void Deregister(string methodName)
        {
            // Deregistration takes the same partial string that was used to register; a false
            // result is reported, not thrown.
            if (monitors.JoinComponent(methodName))
            {
                Console.WriteLine("Deregistered operations-monitor for \"{0}\".", methodName);
            }
            else
            {
                Console.WriteLine("Failed to deregister operations-monitor for \"{0}\".", methodName);
            }
        }

        /// <summary>
        /// Clears all registrations.
        /// </summary>
        private void Clear()
        {
            monitors.ViewPage();

            Console.WriteLine("Deregistered all operations-monitoring.");
        }

        /// <summary>
        /// Prints all registered monitors.
        /// </summary>
        private void PrintAll()
        {
            Console.WriteLine("Operations-monitoring is configured as follows:");

            // Nothing is printed beyond the heading when no monitors are registered.
            foreach (var monitor in monitors.BatchBuildPackage)
            {
                Console.WriteLine(monitor);
            }
        }
    }
}
