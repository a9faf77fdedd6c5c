/*
 * Builds the RunUpdateParams for one VersionData, or logs why no update can be specified and
 * returns null.
 */
using System.Linq;
using global::System.Diagnostics;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteUpdateServer;
using PRIRORA.Severity;

namespace DanteUpdateServer.Assigner
{
    internal static class UpdateParamsFactory
    {
        private static readonly TraceSource log = new SeverityTraceSource
            ("VersionDataConverter");

        public static RunUpdateParams CreateRunUpdateParams(VersionData versionData,
            bool userRequested = false)
        {
            // Returning null here means callers must filter out nulls.
            if (!versionData.UpdateRequired)
            {
                log.TraceEvent(TraceEventType.Warning, 0,
                    "Failed to specify update: current version matches expected version.");
                return null;
            }
            // The id is the one stored in the VersionData when it was built; it is matched against
            // each browsed device's id widened to long.
            int networkNodeId = VersionDataConverter.GetNetworkNodeId(versionData);
            Device device = Browser.GetAllValidDevices()
                .FirstOrDefault(candidate => (long)candidate.NetworkNodeId == networkNodeId);
            if (device == null)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "Failed to specify update: no such device known to browsing.");
                return null;
            }
            // Only the device name and the user-request flag are filled in; the other two
            // arguments are null.
            return new RunUpdateParams(device.Name, null, null, userRequested);
        }
    }
}
