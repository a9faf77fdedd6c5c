using PRIRORA.NetworkDatabaseLib;
using System;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// This is information that the manager is privilege to, from recored "server-side" authentications.
    /// There's a separate "AuthenticatingSubscriber" and "AuthenticatingClient"
    /// </summary>
    public class AuthenticatingClientInformation
    {
        /// <summary>
        /// Only the address and component type are fixed at construction; every other field starts
        /// at its default (false, zero or null) until the handshake fills it in.
        /// </summary>
        public AuthenticatingClientInformation(string ipAddress, NetworkComponentType componentType)
        {
            IpAddress = ipAddress;
            ComponentType = componentType;
        }

        // Which remote machine are we speaking to?
        public string IpAddress { get; private set; } 

        // Are we authenticating to a service manager, or a client?
        public NetworkComponentType ComponentType { get; private set; } 

        // version number for our software
        public int Version { get; set; }

        // which session first established this client
        public int SessionId { get; set;  }

        // Was this client allowed to connect, or is there a mismatch of version-number?
        public bool AllowedToConnect { get; set; } 

        // Is it possible they know about us?
        public bool OtherEndKnowsAboutUs { get; set; }

        // The other end requires a password from us for future communication
        public bool PasswordRequired { get; set; }

        // If we're connecting to THEM, this is our password by which, we might be known
        public string UserEnteredPassword { get; set; }

        // This is true if the user has entered the correct password
        public bool GotValidPassword { get; set; }

        // If they gave us an interesting index... This is their index for our id
        public int? Key { get; set; } 

        // We might start initiating to them first, we we don't know the key to use upon authentication
        public int? ConnectionIndex { get; set; }

        /// <summary>
        /// Writes a multi-line summary to the console, with the preamble put before every line so
        /// it can be indented under an outer report.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Client information for {1} {2}", preamble, IpAddress, ComponentType);
            Console.WriteLine("{0}  Version: {1}", preamble, Version);
            Console.WriteLine("{0}  Allowed to connect: {1}", preamble, AllowedToConnect);
            Console.WriteLine("{0}  Other end knows about us: {1}", preamble, OtherEndKnowsAboutUs);
            Console.WriteLine("{0}  Password required: {1}", preamble, PasswordRequired);
            // The stored password is never printed; only whether one has been entered is shown, as
            // a row of asterisks.
            Console.WriteLine("{0}  User entered password: \"{1}\"", preamble, UserEnteredPassword == null ? "[No Password]" : "********");
            Console.WriteLine("{0}  Got valid password: {1}", preamble, GotValidPassword);
            // A null Key or ConnectionIndex means nothing has been agreed yet, so it is printed as
            // a bracketed placeholder rather than a number.
            Console.WriteLine("{0}  Key: {1}", preamble, Key.HasValue ? "[" + Key.Value + "]" : "[No Key]");
            Console.WriteLine("{0}  Connection Index: {1}", preamble, ConnectionIndex.HasValue ? "[" + ConnectionIndex.Value + "]" : "[No Connection Index]");
            Console.WriteLine("{0}  Session ID: {1}", preamble, SessionId);
        }
    }
}
