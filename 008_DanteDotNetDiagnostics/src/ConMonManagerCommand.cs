/*
 * Opens a short-lived ConMon manager client, optionally sets its active network interfaces from a
 * comma-separated list, then prints the manager's status. A -v switch raises the shared trace
 * level to Verbose for this command only. The previous level is restored in a finally block
 * whether or not the client calls throw. With no arguments the command just prints status.
 */
using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

using System.Diagnostics;
using System.Linq;

using PRIRORA.UtilsLib;

using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonManagerCommand : Command
    {
        private const string ManagerCommand = "MANager";

        /// <summary>
        /// These static argument definitions are shared by every Cmd built from this class. Their
        /// Name properties serve as the lookup keys in RunCommand.
        /// </summary>
        private static readonly OptionalArgument Names = new OptionalArgument(
                                                                    "SetActiveInterfaces"
                                                                  , "Set the active network interface(s); comma-separate in quotes, i.e. \"primary, secondary\"."
                                                                  );

        private static readonly SwitchArgument Verbose = new SwitchArgument(
                                                                   'v'
                                                                 , "Verbose"
                                                                 , "Display verbose output.");

        #region Command

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                                ManagerCommand
                              , "Interact with the ConMon Manager; provide no args for status."
                              , RunCommand
                              , Names
                              , Verbose
                          );
            }
        }

        #endregion Command

        #region helper routines
        private void RunCommand(UserArgumentValues args)
        {
            // Saved so the finally block can put the trace level back after a verbose run.
            var currentTraceLevel = Command.Trace.Switch.Level;
            if (args.ArgumentIsPresent(Verbose.Name))
            { Command.Trace.Switch.Level = SourceLevels.Verbose; }

            try
            {
                // Each run creates its own client instance and disposes it at the end of the using
                // block, after printing.
                using (var con = DanteAPI.CreateConMonManagerClientInstance())
                {
                    string providedNames;
                    if (args.GetValueForArgument(Names.Name, out providedNames))
                    {
                        // Splits on commas, drops empty pieces and trims each name. For example,
                        // "primary, secondary" gives ["primary", "secondary"], and "a,,b" gives
                        // ["a", "b"].
                        string[] names = (from name in providedNames.Split(',')
                                          where name.Length > 0
                                          select name.Trim()).ToArray();

                        System.Console.WriteLine("Setting interfaces to {0}...", names.AsString(false, true));

                        con.SetActiveInterfaces(names);
                    }
                    // Runs whether or not names were given, so setting interfaces is always
                    // followed by the resulting status.
                    ManagerPrinter.PrintManager(con);
                }
            }
            finally
            {
                Command.Trace.Switch.Level = currentTraceLevel;
            }
        }
        #endregion
    }
}
