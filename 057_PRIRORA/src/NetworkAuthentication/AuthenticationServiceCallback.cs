/*
 * Implements the client side of the authentication service's duplex callbacks. The service can ask
 * for the callback contract version or a status string, or request a disconnect, which is
 * forwarded to the NetworkAuthenticationClient singleton. Single concurrency mode makes WCF run
 * one callback at a time on this instance.
 */
using System;
using System.ServiceModel;
using System.Timers;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkAuthentication;

namespace NetworkAuthentication
{
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single)]
    class AuthenticationServiceCallback : IAuthenticationServiceCallback
    {
        public const int CurrentVersion = 1;
        public AuthenticationServiceCallback()
        {
        }

        public int AuthenticationCallbackVersion()
        {
            return AuthenticationServiceCallback.CurrentVersion;
        }

        public void PleaseDisconnect(string ipAddress, string networkComponentType)
        {
            // A disconnect request from the service is handed to the client for that address
            // and component type.
            NetworkAuthenticationClient.Instance.HandlePleaseDisconnect(ipAddress, networkComponentType);
        }

        public string CheckStatus(string ipAddress, string networkComponentType)
        {
            // The status is a fixed string, whatever address or component type is passed.
            return "Status OK";
        }
    }
}
