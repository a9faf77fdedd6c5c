/*
 * Registers a WMIQuery command level with the shared command interpreter. It holds one command,
 * RunQuery, which takes a mandatory QueryString argument. When the command is invoked, QueryRunner
 * builds a WmiQuery from that string, runs it and prints its results to the console. AddCommands
 * has to be called before the interpreter can dispatch RunQuery.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.TalbeVik.Platform
{
    public static class WmiQueryCommands
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(nameof(WmiQueryCommands), SourceLevels.Information);

        public static void AddCommands()
        {
            // Add WMI query commands to CmdInterp
            var cmdLevel =
                new CmdLevel("WMIQuery",
                                "Provides commands to run WMI queries.")
                .AddCmd(new Cmd("RunQuery", 
                        "Runs a WMI query.",
                        QueryRunner,
                        new MandatoryArgument("QueryString",
                            "The WMI query string.")));

            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        #region WMI Queries
        /// <summary>
        /// runs a WMI query as defined in given string
        /// 
        /// Full list of syntax: https://docs.microsoft.com/en-us/windows/win32/wmisdk/wmi-classes?redirectedfrom=MSDN
        /// </summary>
        /// <param name="args"></param>
        private static void QueryRunner(UserArgumentValues args)
        {
            // If the argument is absent, a hint is printed and no query runs.
            if (!args.GetValueForArgument("QueryString", out string query))
            {
                Console.WriteLine("Please provide a query string.");
                return;
            }

            // The class's trace source is passed on, so query diagnostics go to the same source.
            var run = new WmiQuery(query, Trace);
            run.Run();
            run.ShowResultsToConsole();
        }
        #endregion
    }
}
