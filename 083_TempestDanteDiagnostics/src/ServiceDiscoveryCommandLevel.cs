using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
    /// <summary>
    /// Service Discovery one-shot browse command.
    /// </summary>
    class BrowseInvokeCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BrowseInvokeCommand()
        {
        }

        /// <summary>
        /// Creates the 'INVOKE' command.
        /// </summary>
        /// <returns>Command instance.</returns>
        internal CmdBase CreateCommand() => new Cmd("INVoke", "Request a Service Discovery Browse", InvokeBrowse);
        

        /// <summary>
        /// This command triggers a 1-shot SDB browse for available Dante devices.
        /// </summary>
        void InvokeBrowse() => ServiceDiscoveryManager.Instance.BrowseInvoke();
    }


    /// <summary>
    /// Service Discovery browse loop start command.
    /// </summary>
    class BrowseStartCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BrowseStartCommand()
        {
        }

        /// <summary>
        /// Creates the 'START' command.
        /// </summary>
        /// <returns>Command instance.</returns>
        internal CmdBase CreateCommand() => new Cmd("STArt", "Start a Service Discovery Browse loop", StartBrowse);

        /// <summary>
        /// This command triggers a continuous SDB browse for available Dante devices.
        /// </summary>
        void StartBrowse() => ServiceDiscoveryManager.Instance.BrowseStartTimer();
    }



    /// <summary>
    /// Service Discovery browse loop stop command.
    /// </summary>
    class BrowseStopCommand
    {
        /// <summary>
        /// Creates the 'STOP' command.
        /// </summary>
        /// <returns>Command instance.</returns>
        public CmdBase CreateCommand() => new Cmd("STOp", "Stop a Service Discovery Browse loop", StopBrowse);


        /// <summary>
        /// This command stops a continuous SDB browse for available Dante devices.
        /// </summary>
        void StopBrowse() => ServiceDiscoveryManager.Instance.BrowseStopTimer();
    }
}
