using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>
    ///     Interface that defines the connection Contract.
    /// </summary>
    [ServiceContract(Namespace = @"http://PRIRORA.ConnectionService", CallbackContract = typeof(IConnectionServiceCallback))]
    interface IConnectionService : IKeepAlive
    {
        #region Operation Contracts

        /// <summary>
        ///     Returns the configured version of this NetworkServiceManager or NCM.
        /// </summary>
        /// <returns>The version number.</returns>
        [OperationContract]
        int ConnectionVersion();

        /// <summary>
        /// Registers the caller for the notices in the callback contract; the caller passes its own
        /// component kind as a string.
        /// </summary>
        [OperationContract]
        void Subscribe(string callingComponentType);

        /// <summary>
        ///     Returns the endpoint location for a particular component and service type.
        /// </summary>
        [OperationContract]
        string GetEndpointForComponentAndService(string callingComponentType, string componentType, string serviceType, bool authenticate);

        /// <summary>
        ///     Returns the registered surfaceId for a particular component or null if lookup fails or component does not have ID.
        /// </summary>
        [OperationContract]
        short? GetSurfaceIdOfComponent(string callingComponentType);

        #endregion
    }

    /// <summary>
    /// Calls the service makes back to subscribed components over the duplex channel declared on
    /// the service contract.
    /// </summary>
    [ServiceContract]
    interface IConnectionServiceCallback
    {
        /// <summary>
        /// Lets the service ask which callback version the subscriber implements.
        /// </summary>
        [OperationContract]
        int ConnectionCallbackVersion();

        /// <summary>
        /// Asks the subscriber to drop its connection to the named component kind.
        /// </summary>
        [OperationContract]
        void DisconnectionRequest(string callerNetworkType, string disconnectFromNetworkType);

        /// <summary>
        /// Tells the subscriber that the named component's endpoint moved, so it should look it up
        /// again.
        /// </summary>
        [OperationContract]
        void EndpointForComponentChanged(string callerNetworkComponentType, string changedNetworkComponentType);

        /// <summary>
        /// A null surfaceId means the component has no surface ID or the lookup failed.
        /// </summary>
        [OperationContract]
        void SurfaceIdForComponentChanged(string callerNetworkComponentType, short? surfaceId);
    }
}
