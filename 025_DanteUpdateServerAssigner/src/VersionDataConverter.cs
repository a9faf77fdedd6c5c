/*
 * Turns one version row into update parameters that name the target device. It returns null, with
 * a traced reason, when no update is due or no browsed device matches.
 */
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace DanteUpdateServer.Assigner
{
    static internal class VersionDataConverter
    {
        private static readonly TraceSource traceSource = new SeverityTraceSource( "VersionDataConverter" );

        public static RunUpdateParams ToRunUpdateParams( VersionData versionData, bool force = false )
        {
            // Rows not marked as needing an update are refused even when force is true; force is
            // only copied into the parameters.
            if ( !versionData.UpdateRequired )
            {
                traceSource.TraceEvent( TraceEventType.Warning, 0, "Failed to specify update: current version matches expected version." );
                return null;
            }

            var nodeId = VersionProvider.GetConnector( versionData );
            // The row's connector is compared with each valid device's node id, and the first
            // match wins.
            var device = Device.GetAllValidDevices().FirstOrDefault( candidate => candidate.NetworkNodeId == nodeId );
            if ( device == null )
            {
                traceSource.TraceEvent( TraceEventType.Error, 0, "Failed to specify update: no such device known to browsing." );
                return null;
            }

            var name = device.Name;

            // Only the device name and the force flag carry information; the other arguments are
            // null or false.
            return new RunUpdateParams( name, null, null, force, false );
        }
    }
}
