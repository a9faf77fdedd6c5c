/*
 * Runs a WMI query for physical network adapters whose PNP device id contains PCI or USB, and
 * passes all results to an AdapterDetection object for one adapter id. The lock makes concurrent
 * callers that share one instance run their queries one at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class EmbeddedDetectionQuery
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DetectionQuery", SourceLevels.Warning);
        private const string Query = "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\" AND (PNPDeviceID LIKE \"%PCI%\" OR PNPDeviceID LIKE \"%USB%\")";
        private readonly object m_lock = new object();

        public void RunQueryAndDetect(NetAdapterId id, AdapterDetection dInfo)
        {
            lock (m_lock)
            {
                using (WmiQuery query = new WmiQuery(Query, Trace))
                {
                    query.Run();

                    // An empty result skips detection entirely, leaving the adapter for a later
                    // pass.
                    if (query.NumResults != 0)
                    {
                        List<ManagementObject> allAdapterObjects = query.Objects.Cast<ManagementObject>().ToList();
                        dInfo.DetectAdapter(id, allAdapterObjects);
                    }
                }
            }
        }
    }
}
