/*
 * Wraps a sequence of authenticating client records; the constructor stores the given reference,
 * so later changes to that collection show through.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkAuthentication
{
    public class AuthenticationClientsUpdatedEventArgs
    {
        public AuthenticationClientsUpdatedEventArgs(IEnumerable<AuthenticatingClientInformation> clientInformationList)
        {
            ClientInformation = clientInformationList;
        }

        /// <summary>
        /// Null is stored as given, with no check.
        /// </summary>
        public IEnumerable<AuthenticatingClientInformation> ClientInformation { get; private set; }
    }
}
