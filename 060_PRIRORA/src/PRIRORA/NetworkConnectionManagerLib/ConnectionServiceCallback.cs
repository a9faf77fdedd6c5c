/*
 * Receives callback calls whose component types arrive as strings and forwards each one to the
 * NetworkConnectionManager singleton. Every forwarding call sits in a try/catch that logs any
 * exception as an error trace and swallows it, so a failure in the manager never propagates back
 * through the callback. ConnectionCallbackVersion reports a fixed version number.
 */
using PRIRORA.Severity;
using System;
using System.Diagnostics;

namespace PRIRORA.NetworkConnectionManagerLib
{
    public class ConnectionServiceCallback : IConnectionServiceCallback
    {
        public const int CurrentVersion = 3;
        /// <summary>
        /// One trace source, named after the class, is shared by all instances.
        /// </summary>
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(ConnectionServiceCallback));
        public int ConnectionCallbackVersion()
        {
            return ConnectionServiceCallback.CurrentVersion;
        }

        public void DisconnectionRequest(string callerNetworkType, string disconnectFromNetworkType)
        {
            try
            {
                // The strings are passed on unparsed; the manager is left to interpret them.
                NetworkConnectionManager.Instance.DisconnectionRequest(callerNetworkType, disconnectFromNetworkType);
            }
            catch (Exception exception)
            {
                // The interpolated exception includes its type, message and stack trace, and the
                // method then returns normally.
                Logger.TraceEvent(TraceEventType.Error, 0, $"{nameof(this.DisconnectionRequest)}: Failed with {exception}");
            }
        }

        public void EndpointForComponentChanged(string callerNetworkComponentType, string changedNetworkComponentType)
        {
            try
            {
                NetworkConnectionManager.Instance.EndpointForComponentChangedNotification(
                    callerNetworkComponentType,
                    changedNetworkComponentType);
            }
            catch (Exception exception)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, $"{nameof(this.EndpointForComponentChanged)}: Failed with {exception}");
            }
        }

        public void SurfaceIdForComponentChanged(string callerNetworkComponentType, short? surfaceId)
        {
            try
            {
                NetworkConnectionManager.Instance.SurfaceIdForComponentChangedNotification(
                    callerNetworkComponentType,
                    surfaceId);
            }
            catch (Exception exception)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, $"{nameof(this.SurfaceIdForComponentChanged)}: Failed with {exception}");
            }
        }
    }
}
