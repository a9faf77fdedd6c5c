using System;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// This is information that the manager is privilege to, from recored "client-side" authentications.
    /// </summary>
    public class AuthenticatingSubscriberInformation : ICloneable
    {
        public AuthenticatingSubscriberInformation(string ipAddress, NetworkComponentType componentType)
        {
            IpAddress = ipAddress;
            NetworkComponentType = componentType;
        }

        // This makes it possible to use Lists as "by reference" type things, when setting values
        public object Clone()
        {
            // MemberwiseClone is shallow, so strings and the nullable ints come over with their
            // values; the clone can then be changed without touching the instance held in a list.
            AuthenticatingSubscriberInformation clone = (AuthenticatingSubscriberInformation)MemberwiseClone();

            // Clone the nullish items by value
            if (Key != null)
                clone.Key = Key.Value;
            // Nullable ints are value types, so these copies set the same values MemberwiseClone
            // already copied.
            if (ConnectionIndex != null)
                clone.ConnectionIndex = ConnectionIndex.Value;

            return clone;
        }

        // Which remote machine are we speaking to?
        public string IpAddress { get; private set; }
        public NetworkComponentType NetworkComponentType { get; private set; }

        // The IP address the subscriber thinks we're using
        public string BadIpAddress { get; set; }

        // If they gave us an interesting index... This is their index for our id
        public int? Key { get; set; } 

        // Do they know us already, given a special index
        public bool? WeKnowAboutThem { get; set; }

        // Does the client require a password of this manager, or do they not care about security?
        public string WeRequirePasswordFromClient { get; set; }

        // If the user attempts to log into a client, enter a password for the server
        public string PasswordAttempt { get; set; }

        // If the/other server/client/device is ok with a connection being established
        public bool ConnectionAccepted { get; set; }

        // If there was a problem with a validation/authentication attempt
        public bool ConnectionProblem { get; set; }

        // We might start initiating to them first, we we don't know the key to use upon authentication
        public int? ConnectionIndex { get; set; }

        // This is a key created locally that's used to address sessions
        public int SessionId { get; set; }

        #region Helper Methods

        /// <summary>
        /// Compared against the database password on every read, so the result follows whatever
        /// AuthenticationDatabase.Instance holds at that moment; a null attempt only matches a null
        /// stored password.
        /// </summary>
        public bool PasswordAttemptValid { get { return PasswordAttempt == AuthenticationDatabase.Instance.Password; } }
        #endregion

        /// <summary>
        /// Prints one line per field, each prefixed by the preamble, in the same layout as the
        /// client summary.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Subscriber Info For {1} on \"{2}\"", preamble, NetworkComponentType, IpAddress);
            // A null BadIpAddress means the sender's address matched; otherwise this shows the
            // address the message really came from.
            Console.WriteLine("{0}  Bad IP Address: {1}", preamble, BadIpAddress == null ? "IP address OK" : "Message actually from \"" + BadIpAddress + "\"");
            Console.WriteLine("{0}  Key: {1}", preamble, Key.HasValue ? "[" + Key.Value + "]" : "[No Key]");
            // A null WeKnowAboutThem is printed as "NeverAskedUs" so it can be told apart from an
            // explicit false.
            Console.WriteLine("{0}  We know about them: {1}", preamble, WeKnowAboutThem.HasValue ? WeKnowAboutThem.Value.ToString() : "NeverAskedUs");
            Console.WriteLine("{0}  We require password from client: {1}", preamble, WeRequirePasswordFromClient);
            // The password attempt is masked, but the validity line below still shows whether it
            // matches.
            Console.WriteLine("{0}  Password Attempt: {1}", preamble, PasswordAttempt == null ? "[No password provided]" : "\"********\"");
            Console.WriteLine("{0}  Password Attempt Valid: {1}", preamble, PasswordAttemptValid);
            Console.WriteLine("{0}  Connection Accepted: {1}", preamble, ConnectionAccepted);
            Console.WriteLine("{0}  Connection Problem {1}", preamble, ConnectionProblem);
            Console.WriteLine("{0}  Connection Index {1}", preamble, ConnectionIndex.HasValue ? "[" + ConnectionIndex.Value + "]" : "[No connection index has been set]");
            Console.WriteLine("{0}  Session ID {1}", preamble, SessionId);
        }
    }
}
