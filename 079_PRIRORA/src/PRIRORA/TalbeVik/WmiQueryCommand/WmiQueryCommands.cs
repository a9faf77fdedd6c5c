/*
 * Registers a "WMIQuery" command level whose "RunQuery" command takes a mandatory QueryString,
 * runs it through WmiQuery and prints the results to the console. AddCommands must run before the
 * interpreter can dispatch the command.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.WmiQueryCommand
{
    public static class WmiQueryCommands
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("WmiQueryCommands", SourceLevels.Information);

        public static void AddCommands()
        {
            var cmdLevel = new CmdLevel("WMIQuery", "Provides commands to run WMI queries.").AddCmd((CmdBase) new Cmd("RunQuery", "Runs a WMI query.", new CmdArgsDelegate(RunQuery), (Argument) new MandatoryArgument("QueryString", "The WMI query string.")));
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private static void RunQuery(UserArgumentValues args)
        {
            // If the argument cannot be read, a hint is printed and no query runs.
            if (!args.GetValueForArgument("QueryString", out string str))
            {
                Console.WriteLine("Please provide a query string.");
                return;
            }
            var wmiQuery = new WmiQuery(str, s_trace);
            wmiQuery.Run();
            wmiQuery.ShowResultsToConsole();
        }
    }
}
