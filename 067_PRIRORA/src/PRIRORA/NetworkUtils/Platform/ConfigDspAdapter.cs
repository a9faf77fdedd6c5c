using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;



namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// This class provides methods useful in restarting the RXE1000 network adapter.
    /// </summary>
    public static class ConfigDspAdapter
    {
				public const string LIVE_DSP_IP_NETWORK_PREFIX = "198.51.100";

				public const string MAIN_DSP_IP_ADDR = "198.51.100.1";
				public const string OWN_IP_ADDR = "198.51.100.0";
        public const string OWN_SUB_NET_MASK = "255.255.0.0";
				
        private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(ConfigDspAdapter), SourceLevels.Information);
        private static readonly object restartLock = new object();

        /// <summary>
        /// Restarts the RXE1000 network adapter.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="restartAttempts">Number of restarts to attempt</param>
        /// <returns>false, if adapter cannot be restarted</returns>
        public static bool CheckAdapterAndRestart(NetAdapterId id, int restartAttempts)
        {
            // Systems without the embedded network hardware report success without checking
            // anything.
            if (!UtilsLib.ProcessUtil.HasEmbeddedNetworkHardware) return true;

            var retval = ConfigManagerErrorCode.InvalidOrError;
            var mi = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(id);
            if (mi != null && mi.HardwareDetected) 
                retval = mi.GetConfigManagerErrorCode();
            else
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Dsp adapter '{0}' not found!",
                    id);
                return false;
            }
            // The adapter is restarted only when the config manager reports an error code.
            if (retval == ConfigManagerErrorCode.DeviceOk) return true;

            Log.TraceEvent(
                TraceEventType.Error,
                0,
                "Dsp adapter error code: {0}",
                retval);

            // A restartAttempts of zero or less skips all restarts and returns false once an error
            // is seen.
            for (var attempt = 0; attempt < restartAttempts; attempt++)
            {
                RestartAdapter(mi);
                // Waits 5 s after each restart so the device can settle before its error code is
                // read again.
                Thread.Sleep(5000);
                retval = mi.GetConfigManagerErrorCode();
                if (retval == ConfigManagerErrorCode.DeviceOk)
                    return true;
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Dsp adapter error code: {0}",
                    retval);
            }

            Log.TraceEvent(
                TraceEventType.Critical,
                0,
                "Dsp adapter is in an error state: {0}",
                retval);

            return false;
        }

        private static void RestartAdapter(AdapterConfig adapter)
        {
            Log.TraceEvent(TraceEventType.Information, 0, $"RestartAdapter called for {adapter.Id}");
            RestartAdapter(adapter.PnpDeviceId);
        }

        /// <summary>
        /// Restarts the RXE1000 network adapter using the external devcon.exe process to
        /// disable and then re-enable an adapter interface based on its PNP Device Id
        /// </summary>
        public static bool RestartAdapter(string pnpDeviceId)
        {
            if (String.IsNullOrWhiteSpace(pnpDeviceId))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "RestartAdapter: Failed to get pnp device id");
                return false;
            }

            // Need to wait until any other in-progress restart (hence the lock) is completed
            // before starting another to minimize the chance that two restarts will happen,
            // or else the adapter could stay down after the first completes and before the second completes.
            if (!Monitor.TryEnter(restartLock))
            {
                Log.TraceEvent(TraceEventType.Warning, 0, "RestartAdapter, cannot perform restart, there is one already in progress");
                return false;
            }
            try {
                // Cuts off the last path segment, e.g. "PCI\VEN_X&DEV_Y\4&ABC" becomes
                // "PCI\VEN_X&DEV_Y". With the trailing "*" this matches every instance. An id
                // without a backslash throws, which is caught below.
                pnpDeviceId = pnpDeviceId.Substring(0, pnpDeviceId.LastIndexOf("\\"));
                var proc = new Process();
                // devcon.exe is expected under Utils\Tools next to the running executable.
                proc.StartInfo.FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\Utils\\Tools\\devcon.exe";
                // Quotes are removed from the id so it can't break out of the quoted argument.
                proc.StartInfo.Arguments = "restart \"" + pnpDeviceId.Replace("\"", string.Empty) + "*\"";
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.RedirectStandardError = false;
                Log.TraceEvent(TraceEventType.Information, 0, "RestartAdapter: launching external devcon.exe process to restart adapter device '{0}'", pnpDeviceId);
                proc.Start();
                // Polls once a second with no timeout. A hung devcon blocks the caller and holds
                // the restart lock.
                while (!proc.HasExited)
                    Thread.Sleep(1000);

                proc.Close();
                return true;
            }
            catch (Exception ex) {
                Log.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", ex);
            }
            finally { Monitor.Exit(restartLock); }
            // This is reached only after an exception, and it still returns true.
            return true;
        }
    }
}
