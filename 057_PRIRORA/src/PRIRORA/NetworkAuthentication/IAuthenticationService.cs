/*
 * Declares a duplex WCF contract in which clients call authentication operations, each keyed by an
 * IP address and a component type passed as strings, while the service can call back into the
 * client through IAuthenticationServiceCallback over the same channel.
 */
using System.ServiceModel;
using System.Net.NetworkInformation;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;

namespace PRIRORA.NetworkAuthentication
{
	/// <summary>
	/// CallbackContract binds the callback interface below to this service, so a client must supply
	/// an implementation of it when opening a duplex channel.
	/// </summary>
	[ServiceContract(Namespace = "http://PRIRORA.AuthenticationService", CallbackContract = typeof(IAuthenticationServiceCallback))]
	public interface IAuthenticationService : IKeepAlive
	{
		[OperationContract]
		int AuthenticationVersion();

		[OperationContract]
		void Subscribe(string ipAddress, string componentType);

		[OperationContract]
		bool CheckKeyValidity(string ipAddress, string componentType, int key);

		[OperationContract]
		bool IsPasswordRequired(string ipAddress, string componentType);

		/// <summary>
		/// The nullable return lets the service answer with no key at all rather than a sentinel
		/// number.
		/// </summary>
		[OperationContract]
		int? GetKeyForIpAddress(string ipAddress, string componentType);

		[OperationContract]
		int? GetKeyForIpAddressWithPassword(string ipAddress, string networkComponentType, string password);

		[OperationContract]
		bool CheckPasswordValidity(string ipAddress, string componentType, string password);

		[OperationContract]
		bool AreRemoteConnectionsAllowed(string ipAddress, string componentType);

		[OperationContract]
		int? GetConnectionIndex(string ipAddress, string componentType);

		[OperationContract]
		void SubscribeWithSessionId(string ipAddress, string componentType, int sessionId);

		[OperationContract]
		void Unsubscribe(string ipAddress, string componentType);

		[OperationContract]
		bool CheckWeAreKnownAbout(string ipAddress, string componentType);
	}

	[ServiceContract]
	interface IAuthenticationServiceCallback
	{
		[OperationContract]
		int AuthenticationCallbackVersion();

		[OperationContract]
		void PleaseDisconnect(string ipAddress, string networkComponentType);

		[OperationContract]
		string CheckStatus(string ipAddress, string networkComponentType);
	}
}
