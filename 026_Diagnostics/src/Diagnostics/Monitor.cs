/*
 * Defines two console commands over the Dispatcher profiler. PluginContext edits and inspects the
 * operations-monitor set held by the tracker's ResourceService. It can show the stack traces one
 * monitor recorded, add a monitor for a method name, remove monitors by partial name, remove them
 * all, or list them, and Execute runs at most one of these per call. AssistantOptions lists, in
 * sorted order, the method names the method-call profiler has recorded, optionally filtered.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Provides console-level control over an <see cref="ResourceService"/> instance's monitors.
    /// </summary>
    internal sealed class PluginContext
    {
        private const string MethodArgumentName = "method";
        private const string RegisterArgumentName = "register";
        private const string DeregisterArgumentName = "deregister";
        private const string ClearArgumentName = "clear";
        private readonly ResourceService monitorService;
        private Cmd cmd;

        public PluginContext(DispatcherProfiler profiler)
        {
            // This is the same ResourceService instance the tracker walks on each operation it
            // records, so changes made through this command affect which monitors see later
            // operations.
            this.monitorService = profiler.OperationsTracker.ExtractActivator;

            this.Cmd = new Cmd("MONitor",
                               "Configures monitoring of calls to be made by operations on the dispatcher queue; provide no arguments to see a summary.",
                               this.Execute,
                               new OptionalArgument(MethodArgumentName, "Displays monitoring data for a given partial method name."),
                               new SwitchValueArgument('r', RegisterArgumentName, "Registers monitoring of calls to methods containing given string."),
                               new SwitchValueArgument('d', DeregisterArgumentName, "Deregisters monitoring of calls to methods containing given string."),
                               new SwitchArgument('c', ClearArgumentName, "Clear by deregistering all monitoring."));
        }

        public Cmd Cmd
        {
            get { return this.cmd; }
            private set { this.cmd = value; }
        }

        /// <summary>
        /// Checks the arguments in a fixed order (method, register, deregister, clear) and runs
        /// only the first one present. With none of them, the summary is printed.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            string stringValue;
            if (arguments.GetValueForArgument(MethodArgumentName, out stringValue))
            {
                this.PrintMonitor(stringValue);
                return;
            }

            if (arguments.GetValueForArgument(RegisterArgumentName, out stringValue))
            {
                this.Register(stringValue);
                return;
            }

            if (arguments.GetValueForArgument(DeregisterArgumentName, out stringValue))
            {
                this.Deregister(stringValue);
                return;
            }

            if (arguments.ArgumentIsPresent(ClearArgumentName))
            {
                this.Clear();
                return;
            }

            this.PrintSummary();
        }

        private static void PrintSeparator()
        {
            Console.WriteLine(new string('=', 30));
        }

        private void PrintMonitor(string partialName)
        {
            // Returns the first monitor whose method name contains the text, or null when none
            // matches. Only ViewEditor monitors are searched.
            DirectoryList editor = this.monitorService.QuoteSolution(partialName);
            if (null == editor)
            {
                Console.WriteLine("Failed to find any monitor filtering by \"{0}\".", partialName);
                return;
            }

            Console.WriteLine(editor);
            int stackTraceNumber = 1;
            // UpdateQueue is a copy taken under the monitor's lock, so hits recorded while this
            // prints do not disturb the loop. Traces are numbered from 1, each preceded by a
            // separator, and one more separator closes the list.
            foreach (StackTrace stackTrace in editor.UpdateQueue)
            {
                PrintSeparator();
                Console.WriteLine("Stack trace number {0}:", stackTraceNumber++);
                Console.WriteLine(stackTrace);
            }

            PrintSeparator();
        }

        private void Register(string methodName)
        {
            // The name is stored as given. Registering fails when an equal monitor is already in
            // the set.
            if (this.monitorService.PrintEditor(methodName))
            {
                Console.WriteLine("Registered operations-monitor for \"{0}\".", methodName);
            }
            else
            {
                Console.WriteLine("Failed to register operations-monitor for \"{0}\".", methodName);
            }
        }

        private void Deregister(string partialName)
        {
            // Removes every monitor whose method name contains the text, so "Load" can remove
            // monitors for both "LoadData" and "LoadView". It reports failure when none match or
            // the set is empty.
            if (this.monitorService.PublishXmlFile(partialName))
            {
                Console.WriteLine("Deregistered operations-monitor for \"{0}\".", partialName);
            }
            else
            {
                Console.WriteLine("Failed to deregister operations-monitor for \"{0}\".", partialName);
            }
        }

        private void Clear()
        {
            // Sets the active set to null. Later listings then see an empty sequence, and the
            // tracker has no monitors to notify.
            this.monitorService.ExtractActivator();
            Console.WriteLine("Deregistered all operations-monitoring.");
        }

        private void PrintSummary()
        {
            Console.WriteLine("Operations-monitoring is configured as follows:");
            // With no monitors registered, only the heading line is printed.
            foreach (DirectoryList monitor in this.monitorService.AddWindow)
            {
                Console.WriteLine(monitor);
            }
        }
    }

    /// <summary>
    /// Prints the unique methods that have been called by dispatcher operations, as recorded by the method-call profiler.
    /// </summary>
    internal sealed class AssistantOptions
    {
        private const string FilterArgumentName = "filter";
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private Cmd cmd;

        public AssistantOptions(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd("METHods", "Prints unique methods that have been called by dispatcher operations.", this.Execute,
                               new OptionalArgument(FilterArgumentName, "Only methods containing the provided string will be displayed."));
        }

        public Cmd Cmd
        {
            get { return this.cmd; }
            private set { this.cmd = value; }
        }

        private void Execute(UserArgumentValues arguments)
        {
            // UnregisterMenu holds the method names recorded by the method-call profiler.
            var memberNames = this.profiler.MethodCallProfiler.UnregisterMenu.AsEnumerable();
            string stringValue;
            if (arguments.GetValueForArgument(FilterArgumentName, out stringValue))
            {
                // The filter is an ordinal, case-sensitive substring match.
                memberNames = memberNames.Where(member => member.Contains(stringValue));
            }

            // Names are sorted with the default string comparer before printing.
            foreach (string memberName in memberNames.OrderBy(member => member))
            {
                Console.WriteLine(memberName);
            }
        }
    }
}
