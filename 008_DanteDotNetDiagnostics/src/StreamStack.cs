/*
 * Provides the MANager command, which opens a temporary ConMon ManagerClient, waits for it to
 * become ready, optionally sets its active network interfaces and then prints its status. With -v
 * the shared Command trace is raised to Verbose for the run and restored afterwards, and the
 * client is disposed when the command ends.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class StreamStack : Command
    {
        public StreamStack()
        {
        }

        public override CmdBase Cmd => new Cmd(@"MANager", @"Interact with the ConMon Manager; provide no args for status.",
            RunManagerCommand,
            SetActiveInterfaces, Verbose);

        private static readonly OptionalArgument SetActiveInterfaces = new OptionalArgument(@"SetActiveInterfaces",
            @"Set the active network interface(s); comma-separate in quotes, i.e. ""primary, secondary"".");

        private static readonly SwitchArgument Verbose = new SwitchArgument('v', @"Verbose",
            @"Display verbose output.");

        private const string ManagerClientName = @"ConMon Manager Client diagnostics";
        /// <summary>
        /// Seconds; WaitUntilReady multiplies it by 1000 to compare with milliseconds.
        /// </summary>
        private const int EstimatedManagerClientInitOptionalMaximumDelay = 5;

        private void RunManagerCommand(UserArgumentValues args)
        {
            // The previous level is saved so the finally block can restore it on every exit,
            // including the early return and exceptions.
            SourceLevels previousLevel = Command.Trace.Switch.Level;

            if (args.ArgumentIsPresent(Verbose.Name))
                Command.Trace.Switch.Level = SourceLevels.Verbose;

            try
            {
                using (ManagerClient managerClient = new ManagerClient(DapiEnvironmentAccessor.Instance.DapiEnvironment,
                    Command.Trace, ManagerClientName))
                {
                    managerClient.ClientConnect();

                    if (!WaitUntilReady(managerClient))
                    {
                        return;
                    }

                    if (args.GetValueForArgument(SetActiveInterfaces.Name, out string interfaceList))
                    {
                        // Empty parts are dropped before trimming. Example: "a,,b" splits into
                        // "a", "" and "b", and gives "a" and "b"; "primary, secondary" gives
                        // "primary" and "secondary".
                        string[] interfaces =
                            interfaceList.Split(',').Where(part => part.Length > 0).Select(part => part.Trim()).ToArray();

                        Console.WriteLine(@"Setting interfaces to {0}...", interfaces.AsString(false, true, @" "));
                        managerClient.SetActiveInterfaces(interfaces);
                    }

                    ManagerPrinter.PrintManager(managerClient);
                }
            }
            finally
            {
                Command.Trace.Switch.Level = previousLevel;
            }
        }

        /// <summary>
        /// Polls once a second and returns false at the first check after more than 5000 ms have
        /// passed, usually after the fifth or sixth sleep. The int subtraction of TickCount values
        /// still gives the elapsed time when the counter wraps.
        /// </summary>
        private static bool WaitUntilReady(ManagerClient managerClient)
        {
            int startTicks = Environment.TickCount;

            while (!managerClient.IsReady)
            {
                Command.Trace.TraceEvent(TraceEventType.Information, 0,
                    @"Waiting for ConMon Manager Client to be ready...");

                Thread.Sleep(1000);

                if (Environment.TickCount - startTicks <= 1000*EstimatedManagerClientInitOptionalMaximumDelay)
                    continue;

                Command.Trace.TraceEvent(TraceEventType.Error, 0,
                    @"Failed to configure ConMon Manager Client in time.");
                return false;
            }

            return true;
        }
    }
}
