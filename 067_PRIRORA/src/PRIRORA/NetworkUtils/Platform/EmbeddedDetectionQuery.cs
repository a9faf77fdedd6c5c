/*
 * Looks for physical network adapters whose PNP device ID contains PCI or USB by running a WMI
 * query. It passes the matching management objects to AdapterDetection.DetectAdapter for the given
 * adapter id. The lock lets only one query run at a time on each instance.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;

using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Single operation to run a query to detect embedded NICs in the hardware (thread-safe).
    /// </summary>
    public class EmbeddedDetectionQuery
    {
        public void RunQueryAndDetect(NetAdapterId id, AdapterDetection dInfo)
        {
            lock (syncLock)
            {
                using (var query = new WmiQuery(NetworkAdaptersQuery, trace))
                {
                    query.Run();
                    // When the query returns no rows, DetectAdapter is not called at all, so the
                    // adapter's detection state is left unchanged.
                    if (query.NumResults != 0)
                    {
                        var objects = query.Objects.Cast<ManagementObject>().ToList();
                        dInfo.DetectAdapter(id, objects);
                    }
                }
            }
        }
        private const string NetworkAdaptersQuery = @"SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=""True"" AND (PNPDeviceID LIKE ""%PCI%"" OR PNPDeviceID LIKE ""%USB%"")";
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DetectionQuery", SourceLevels.Warning);
        private readonly object syncLock = new object();
    }
}
