/*
 * Exposes a WCF service that turns string component-type names from callers into requests on the
 * NetworkConnectionManager singleton. Each method parses its string arguments with Enum.TryParse
 * into NetworkComponentType and returns null, or does nothing, when parsing fails. Endpoint
 * lookups pass along the caller's scheme from GetCallersScheme, inherited from KeepAliveService,
 * and hand back the found URI as an absolute string.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using System;
using System.ServiceModel;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>
    /// InstanceContextMode.Single means one object serves every call, so any state here is shared
    /// by all callers; AddressFilterMode.Any accepts messages whatever their To address.
    /// </summary>
    [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any, InstanceContextMode = InstanceContextMode.Single)]
    public class ConnectionService : KeepAliveService, IConnectionService
    {
        public const int CurrentVersion = 2;

        public ConnectionService()
        {
        }

        #region Public Methods and Operators

        public int ConnectionVersion()
        {
            return ConnectionService.CurrentVersion;
        }

        public string GetEndpointForComponentAndService(string callingComponentType, string componentType, string serviceType, bool authenticate)
        {
            PRIRORA.NetworkDatabaseLib.NetworkComponentType requestComponentType;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings such as "5",
            // even when no member has that value.
            if (!Enum.TryParse(componentType, out requestComponentType))
            {
                return null;
            }

            PRIRORA.NetworkDatabaseLib.NetworkComponentType callingComponent;
            if (!Enum.TryParse(callingComponentType, out callingComponent))
            {
                return null;
            }

            var callerScheme = GetCallersScheme();
            Uri endpoint;
            // Only the authenticated lookup receives the calling component; the plain lookup uses
            // just the target type, service and scheme.
            if (authenticate)
            {
                endpoint = NetworkConnectionManager.Instance.GetAuthenticatedEndpointForComponentAndService(
                    callingComponent,
                    requestComponentType,
                    serviceType,
                    callerScheme);
            }
            else
            {
                endpoint = NetworkConnectionManager.Instance.GetEndpointForComponentAndService(
                    requestComponentType,
                    serviceType,
                    callerScheme);
            }

            // A missing endpoint and an unparsable type name both give the caller null, so the two
            // cases look the same from outside.
            if (endpoint != null)
            {
                return endpoint.AbsoluteUri;
            }

            return null;
        }

        public short? GetSurfaceIdOfComponent(string callingComponentType)
        {
            PRIRORA.NetworkDatabaseLib.NetworkComponentType callingComponent;
            if (!Enum.TryParse(callingComponentType, out callingComponent))
            {
                return null;
            }

            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();
            // A caller with an unparsable type and a manager with no surface id both get null.
            if (!surfaceId.HasValue)
            {
                return null;
            }

            return (short)surfaceId.Value;
        }

        public void Subscribe(string callingComponentType)
        {
            PRIRORA.NetworkDatabaseLib.NetworkComponentType component;
            // An unparsable name is ignored without any error, so that caller is never stored as a
            // subscriber.
            if (Enum.TryParse<PRIRORA.NetworkDatabaseLib.NetworkComponentType>(callingComponentType, out component))
            {
                NetworkConnectionManager.Instance.StoreSubsciber(component);
            }
        }

        #endregion
    }
}
