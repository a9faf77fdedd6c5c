/*
 * Implements a console command that manages call-stack monitoring of dispatcher operations through
 * the call stack tracker reached from the profiler. ProcessCmd performs at most one action per
 * call. It checks in turn for a method to display, a name to register, a name to deregister and
 * the clear switch. When none of these is given, it prints a summary of every tracker. Each action
 * goes to the tracker captured in the constructor, and the register and deregister paths report
 * success or failure from the bool the tracker returns.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherMonitorCommand
    {
        #region Private data members ..........................................................................................
        private const string MethodArg = "method";
        private const string RegisterArg = "register";
        private const string DeregisterArg = "deregister";
        private const string ClearArg = "clear";
        /// <summary>
        /// Captured once in the constructor; every action in this command works on this one
        /// instance.
        /// </summary>
        private readonly CallStackTracker m_monitorMap;
        private Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ...............................................................................................
        public
        DispatcherMonitorCommand(DispatcherProfiler profiler)
        {
            m_monitorMap = profiler.OperationsTracker.CallStackTracker;

            Cmd = new Cmd(
                "MONitor",
                "Configures monitoring of calls to be made by operations on the dispatcher queue; "
                + "provide no arguments to see a summary.",
                ProcessCmd,
                new OptionalArgument(
                    MethodArg,
                    "Displays monitoring data for a given partial method name."),
                new SwitchValueArgument(
                    'r',
                    RegisterArg,
                    "Registers monitoring of calls to methods containing given string."),
                new SwitchValueArgument(
                    'd',
                    DeregisterArg,
                    "Deregisters monitoring of calls to methods containing given string."),
                new SwitchArgument(
                    'c',
                    ClearArg,
                    "Clear by deregistering all monitoring."));
        }
        #endregion // Con-/Destructors

        #region Command ...........................................................................................................

        public Cmd Cmd
        {
            get => m_Cmd;
            private set => m_Cmd = value;
        }


        private void
        ProcessCmd(UserArgumentValues inArgs)
        {
            // The order of the checks sets precedence: given both a method and -r, only the
            // display runs.
            if (inArgs.GetValueForArgument(
                MethodArg,
                out string partialMethodName))
            {
                PrintMonitor(partialMethodName);

                return;
            }

            if (inArgs.GetValueForArgument(
                RegisterArg,
                out string toRegister))
            {
                RegisterMonitor(toRegister);

                return;
            }

            if (inArgs.GetValueForArgument(
                DeregisterArg,
                out string toDeregister))
            {
                DeregisterMonitor(toDeregister);

                return;
            }

            if (inArgs.ArgumentIsPresent(ClearArg))
            {
                ClearMonitors();

                return;
            }

            PrintSummary();
        }

        private static void
        PrintSeparator()
        {
            Console.WriteLine(new string('=', 30));
        }

        private void
        PrintMonitor(string partialMethodName)
        {
            // A null result is treated as no monitor matching the fragment.
            CallOutCallStackTracker monitor =
                this.m_monitorMap.GetTracker(partialMethodName);
            if (monitor is null)
            {
                Console.WriteLine(
                    "Failed to find any monitor filtering by \"{0}\".",
                    partialMethodName);

                return;
            }

            // The monitor's own text, from its ToString, heads the output before its sample
            // traces.
            Console.WriteLine(monitor);

            // Traces are numbered from 1, each one preceded by a separator, and one more separator
            // closes the list, so zero samples print a single separator.
            int i = 1;
            foreach (StackTrace st in monitor.SampleStackTraces)
            {
                PrintSeparator();
                Console.WriteLine("Stack trace number {0}:", i++);
                Console.WriteLine(st);
            }

            PrintSeparator();
        }


        private void
        RegisterMonitor(string partialMethodName)
        {
            // Register's bool result alone picks which message prints.
            if (this.m_monitorMap.Register(partialMethodName))
            {
                Console.WriteLine(
                    "Registered operations-monitor for \"{0}\".",
                    partialMethodName);
                
                return;
            }

            Console.WriteLine(
                "Failed to register operations-monitor for \"{0}\".",
                partialMethodName);
        }


        private void
        DeregisterMonitor(string methodSubString)
        {
            // Unregister's bool result alone picks which message prints.
            if (this.m_monitorMap.Unregister(methodSubString))
            {
                Console.WriteLine(
                    "Deregistered operations-monitor for \"{0}\".",
                    methodSubString);

                return;
            }

            Console.WriteLine(
                "Failed to deregister operations-monitor for \"{0}\".",
                methodSubString);
        }


        private void
        ClearMonitors()
        {
            // No result is checked here, so this path always prints the success line.
            this.m_monitorMap.UnregisterAll();
            Console.WriteLine("Deregistered all operations-monitoring.");
        }


        private void
        PrintSummary()
        {
            Console.WriteLine("Operations-monitoring is configured as follows:");
            // Prints each tracker's text; with no registrations only the heading appears.
            foreach (CallOutCallStackTracker monitor in this.m_monitorMap.Trackers)
            {
                Console.WriteLine(monitor);
            }
        }
        #endregion // Command
    }
}
