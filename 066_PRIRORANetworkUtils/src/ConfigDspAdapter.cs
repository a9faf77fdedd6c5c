/*
 * Checks that the network adapter with a given id reports a healthy device state, and if it does
 * not, restarts it with an external command-line device tool until it recovers or the attempts run
 * out. CheckAdapterAndRestart looks the adapter up in the shared NetworkAdapters singleton and
 * polls its error code. It calls the private RestartAdapter, which forwards the adapter's PnP
 * device id to the public overload. A static lock lets one restart run at a time across threads,
 * and a second caller is turned away instead of waiting.
 */
namespace PRIRORA.NetworkUtils
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public static class ConfigDspAdapter
    {
        // Configuration parameters for Dsp adapter (SDIT ADP only)
        public const string LIVE_DSP_IP_NETWORK_PREFIX = "198.51.100";
        public const string MAIN_DSP_IP_ADDR = "198.51.100.1";
        public const string OWN_IP_ADDR = "198.51.100.0";
        public const string OWN_SUB_NET_MASK = "255.255.0.0";

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ConfigDspAdapter", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Taken with TryEnter rather than lock, so a restart request that arrives while another
        /// restart is running fails at once instead of queueing behind it.
        /// </summary>
        private static readonly object restartLock = new object();

        public static bool CheckAdapterAndRestart(NetAdapterId id, int restartAttempts)
        {
            // Without embedded network hardware there is nothing to check, so the call counts as
            // success.
            if (!ProcessUtil.HasEmbeddedNetworkHardware)
            {
                return true;
            }

            //  Get DSP adapter device with pnp protocol drivers installed
            //  Get adapter info object from the network adapters singleton, if not present then we cannot start PRIRORA Soap
            ConfigManagerErrorCode adapterState = ConfigManagerErrorCode.InvalidOrError;
            var adapter = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(id);
            // A missing or undetected adapter fails at once with no restart attempt, since there
            // is no device id to restart.
            if (adapter != null && adapter.HardwareDetected)
            {
                // Read DSP adapter state
                adapterState = adapter.GetConfigManagerErrorCode();
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Dsp adapter '{0}' not found!", id);
                return false;
            }

            if (adapterState == ConfigManagerErrorCode.DeviceOk)
            {
                return true;
            }

            traceSource.TraceEvent(TraceEventType.Error, 0, "Dsp adapter error code: {0}", adapterState);
            // Each attempt restarts the adapter, waits a fixed 5 seconds and rereads the state.
            // With restartAttempts = 3, a device that never recovers takes at least 15 seconds
            // before the critical trace. Zero or a negative count skips the loop and returns false
            // right after the first error trace.
            for (int i = 0; i < restartAttempts; i++)
            {
                ConfigDspAdapter.RestartAdapter(adapter);
                Thread.Sleep(5000);
                adapterState = adapter.GetConfigManagerErrorCode();
                if (adapterState == ConfigManagerErrorCode.DeviceOk)
                {
                    return true;
                }

                traceSource.TraceEvent(TraceEventType.Error, 0, "Dsp adapter error code: {0}", adapterState);
            }

            traceSource.TraceEvent(TraceEventType.Critical, 0, "Dsp adapter is in an error state: {0}", adapterState);

            return false;
        }

        private static void RestartAdapter(AdapterConfig adapter)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "RestartAdapter called for {0}", adapter.Id);

            RestartAdapter(adapter.PnpDeviceId);
        }

        public static bool RestartAdapter(string pnpDeviceId)
        {
            if (string.IsNullOrWhiteSpace(pnpDeviceId))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "RestartAdapter: Failed to get pnp device id");
                return false;
            }

            if (!Monitor.TryEnter(restartLock))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "RestartAdapter, cannot perform restart, there is one already in progress");
                return false;
            }

            try
            {
                // Strip back to bus id not instance id
                string pnpDevInsId = pnpDeviceId.Substring(0, pnpDeviceId.LastIndexOf(@"\"));

                // To reduce version conflicts we now store it ourselves
                string devconPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Utils\Tools\devcon.exe";

                Process devCon = new Process();
                devCon.StartInfo.FileName = devconPath;
                // The instance part after the last backslash has been stripped and a trailing
                // wildcard is added, so "PCI\VEN_1&DEV_2\3&ABC" becomes the argument restart
                // "PCI\VEN_1&DEV_2*". Quotes inside the id are removed so they cannot end the
                // quoted argument early.
                devCon.StartInfo.Arguments = "restart \"" + pnpDevInsId.Replace("\"", string.Empty) + "*\"";
                devCon.StartInfo.UseShellExecute = true;
                devCon.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                devCon.StartInfo.RedirectStandardOutput = false;
                devCon.StartInfo.RedirectStandardError = false;

                traceSource.TraceEvent(TraceEventType.Information, 0, "RestartAdapter: launching external devcon.exe process to restart adapter device '{0}'", pnpDevInsId);
                devCon.Start();

                // Polls once a second until the tool exits, so the caller and the held lock stay
                // blocked for the whole restart; the tool's exit code is never read.
                while (!devCon.HasExited)
                {
                    Thread.Sleep(1000);
                }

                devCon.Close();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", ex);
            }
            finally
            {
                // Released in finally so that a failure while launching or waiting on the tool
                // does not block every later restart.
                Monitor.Exit(restartLock);
            }

            return true;
        }
    }
}
