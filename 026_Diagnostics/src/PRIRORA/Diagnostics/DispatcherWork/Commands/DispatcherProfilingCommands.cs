using PRIRORA.CmdInterp;
using Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.DispatcherWork.Commands
{
    /// <summary>
    /// Sets up Dispatcher profiling commands.
    /// </summary>
    /// <exclude />
    public static class DispatcherProfilingCommands
    {
        /// <summary>
        /// Attaches Dispatcher profiling commands to the top-level interpreter.
        /// </summary>
        /// <param name="profiler">Dispatcher profiler that the commands will
        /// operate upon.</param>
        public static void Build(DispatcherProfiler profiler)
        {
            var dispatcherProfilingCommandGroup =
                new CmdLevel("DISPatcher", "Dispatcher profiling commands")
                .AddCmd(new DispatcherStatusCommand(profiler).Cmd)
                .AddCmd(new DispatcherStartCommand(profiler).Cmd)
                .AddCmd(new DispatcherStopCommand(profiler).Cmd)
                .AddCmd(new DispatcherResetCommand(profiler).Cmd)
                .AddCmd(new DispatcherLaggyCommand(profiler).Cmd)
                .AddCmd(new DispatcherMethodsCommand(profiler).Cmd)
                .AddCmd(new DispatcherCallsCommand(profiler).Cmd)
                .AddCmd(new DispatcherMonitorCommand(profiler).Cmd)
                .AddCmd(new AutoResetterCommand(profiler.AutoResetter).Cmd)
                ;

            // The result is not kept; the object is created for what its constructor does with the
            // command group and dispatcher.
            new DispatcherLatencyMonitor(dispatcherProfilingCommandGroup, profiler.Dispatcher, 0);

            // Add the Dispatcher profiling commands to the top level of
            // the interpreter.
            Singleton<Interp>.Instance.AddCmd(dispatcherProfilingCommandGroup);
        }
    }
}
