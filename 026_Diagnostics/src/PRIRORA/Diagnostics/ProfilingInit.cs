// File ProfilingInit.cs begins.
#region using


using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   Profiling stopwatch and counters.
    /// </summary>
    public static class ProfilingInit
    {
        /// <summary>
        ///   Add command to list profiling stopwatches.
        /// </summary>
        public static void AddCommands()
        {
            // Builds a new "PROFiling" level holding four commands through chained AddCmd calls
            // and adds it to the interpreter. Unlike the queue lister, it creates the level with
            // new CmdLevel on every call instead of looking up an existing one.
            Singleton<Interp>.Instance.AddCmd(new CmdLevel("PROFiling", "Profiling")
                                              .AddCmd(new Cmd("ListSW", "List all registered profiling stopwatches.",
                                                              ProfilingStopwatch.ListAll))
                                              .AddCmd(new Cmd("ShowSW",
                                                              "<name> Show the details of the profiling stopwatch with this <name>",
                                                              ShowStopwatch))
                                              .AddCmd(new Cmd("ListC", "List all registered profiling counters.",
                                                              ProfilingCounter.ListAll))
                                              .AddCmd(new Cmd("ShowAllC", "Show all registered profiling counters.",
                                                              ProfilingCounter.ShowAll)));
        }

        /// <summary>
        ///   Show a specific profiling stopwatch.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static void ShowStopwatch()
        {
            // ShowSW declares no argument. Instead, the stopwatch name is read as the next token
            // straight from the interpreter with GetToken and handed to ShowByName.
            ProfilingStopwatch.ShowByName(Singleton<Interp>.Instance.GetToken());
        }
    }
}
// File ProfilingInit.cs ends.
