/*
 * Answers per-session WCF requests from network components about subscriptions, keys, passwords
 * and connection indexes, forwarding each to the AuthenticationDatabase singleton. Every request
 * operation except AuthenticationVersion first compares the address the caller claims with the one
 * GetCallersIpAddress reports. On a mismatch it logs an error, records the bad address if the
 * component type parses, and returns false, null or nothing. Component types arrive as strings and
 * are parsed into NetworkComponentType, and a type that does not parse also gives a negative
 * result. Both subscribe methods store the operation context before the address check, so such
 * clients can still be reached.
 */
using System;
using System.ServiceModel;
using System.Diagnostics;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;


namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// PerSession gives each client session its own instance, but the class has no instance fields,
    /// so any state shared between calls lives in AuthenticationDatabase.Instance.
    /// </summary>
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AuthenticationService : KeepAliveService, IAuthenticationService
    {
		public const int CurrentVersion = 8;
        public AuthenticationService()
        {
        }

        /// <summary>
        /// Static, so one trace source serves every session instance; it is used only to log
        /// address mismatches.
        /// </summary>
        static readonly SeverityTraceSource sessionID =
            new SeverityTraceSource("AuthenticationService");

        public int AuthenticationVersion()
        {
            return (int)CurrentVersion;
        }

        public void Subscribe(string ipAddress, string componentType)
        {
			// it is important to store the context even if the ip address is bad;
			// we need to be able to disconnect that client later
            AuthenticationDatabase.Instance.StoreOperationContext(ipAddress, componentType);
            if (CheckForBadIpAddress("Subscribe", ipAddress, componentType))
                return;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                // Plain Subscribe passes 0 as the session id, where SubscribeWithSessionId passes
                // the caller's value; an unparsable type means no subscription is made.
                AuthenticationDatabase.Instance.Subscribe(ipAddress, typeOfComponent, 0);
            }
        }

        // return "true" if we're no longer callable
        bool CheckForBadIpAddress(string method, string queriedIpAddress, string componentType)
        {
            string remoteIpAddress = GetCallersIpAddress();
            // This is an exact string comparison, so an address the caller writes in a different
            // textual form from the reported one is treated as a mismatch.
            if(queriedIpAddress != remoteIpAddress)
            {
                sessionID.TraceEvent(TraceEventType.Error, 0, "CheckForBadIpAddress: {0}: IP address mismatch. Passed {1} from {2}", method, queriedIpAddress, remoteIpAddress);
                NetworkComponentType ct;
                // The bad address is stored against the real caller address only when the type
                // parses, but true is returned either way, so the calling operation stops.
                if (Enum.TryParse(componentType, out ct))
                {
                    AuthenticationDatabase.Instance.SetBadIpAddress(remoteIpAddress, ct, queriedIpAddress);
                }
                return true;
            }
            return false;
        }

        public bool CheckKeyValidity(string ipAddress, string componentType, int key)
        {
            if (CheckForBadIpAddress("CheckKeyValidity", ipAddress, componentType))
                return false;

            NetworkComponentType typeOfComponent;
            // The && short-circuits, so the database is only consulted when the type parses; false
            // covers a mismatch, a bad type, or a rejected key.
            return (Enum.TryParse(componentType, out typeOfComponent) &&
                AuthenticationDatabase.Instance.CheckKeyValidity(ipAddress, typeOfComponent, key));
        }

        public bool IsPasswordRequired(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("IsPasswordRequired", ipAddress, componentType))
                return false;

            NetworkComponentType typeOfComponent;
            return (Enum.TryParse(componentType, out typeOfComponent) &&
                AuthenticationDatabase.Instance.IsPasswordNeeded(ipAddress, typeOfComponent));
        }

        /// <summary>
        /// A null result can mean an address mismatch, an unparsable type, or a null returned by
        /// the database, and callers cannot tell these apart.
        /// </summary>
        public int? GetKeyForIpAddress(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("GetKeyForIpAddress", ipAddress, componentType))
                return null;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                return AuthenticationDatabase.Instance.GetKeyForIpAddress(ipAddress, typeOfComponent);
            }
            return null;
        }

        public int? GetKeyForIpAddressWithPassword(string ipAddress, string componentType, string password)
        {
            if (CheckForBadIpAddress("GetKeyForIpAddressWithPassword", ipAddress, componentType))
                return null;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                return AuthenticationDatabase.Instance.GetKeyForIpAddressWithPassword(ipAddress, typeOfComponent, password);
            }
            return null;
        }

        public bool CheckPasswordValidity(string ipAddress, string componentType, string password)
        {
            if (CheckForBadIpAddress("CheckPasswordValidity", ipAddress, componentType))
                return false;

            NetworkComponentType typeOfComponent;
            return (Enum.TryParse(componentType, out typeOfComponent) &&
                AuthenticationDatabase.Instance.CheckPasswordValidity(ipAddress, typeOfComponent, password));
        }

        /// <summary>
        /// The arguments only feed the address check; the answer is one global setting, with no
        /// lookup by address or component type.
        /// </summary>
        public bool AreRemoteConnectionsAllowed(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("AreRemoteConnectionsAllowed", ipAddress, componentType))
                return false;

            return AuthenticationDatabase.Instance.RemoteConnectionsAllowed();
        }

        public int? GetConnectionIndex(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("GetConnectionIndex", ipAddress, componentType))
                return null;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                return AuthenticationDatabase.Instance.GetConnectionIndex(ipAddress, typeOfComponent);
            }
            return null;
        }

        /// <summary>
        /// Same order as Subscribe: the context is stored before the check so a client with a
        /// mismatched address can still be disconnected later.
        /// </summary>
        public void SubscribeWithSessionId(string ipAddress, string componentType, int sessionId)
        {
            AuthenticationDatabase.Instance.StoreOperationContext(ipAddress, componentType);

            if (CheckForBadIpAddress("SubscribeWithSessionId", ipAddress, componentType))
                return;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                AuthenticationDatabase.Instance.Subscribe(ipAddress, typeOfComponent, sessionId);
            }
	    }

		/// <summary>
		/// Unlike the subscribe methods, no operation context is stored here, and a mismatch or an
		/// unparsable type leaves the subscription unchanged.
		/// </summary>
		public void Unsubscribe(
			string ipAddress, 
			string componentType)
		{
            if (CheckForBadIpAddress("Unsubscribe", ipAddress, componentType))
                return;

            NetworkComponentType typeOfComponent;
            if (Enum.TryParse(componentType, out typeOfComponent))
            {
                AuthenticationDatabase.Instance.Unsubscribe(ipAddress, typeOfComponent);
            }
        }

        public bool CheckWeAreKnownAbout(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("CheckWeAreKnownAbout", ipAddress, componentType))
                return false;

            NetworkComponentType typeOfComponent;
            // False when the address check fails, the type does not parse, or the database does
            // not know this address and type.
            return (Enum.TryParse(componentType, out typeOfComponent) &&
                AuthenticationDatabase.Instance.AreWeKnownAbout(ipAddress, typeOfComponent)); 
        }
    }
}
