/*
 * Identifies a connection by its two terminals and a signal direction, with equality, hashing and
 * ordering over those three fields so it can serve as a key. From and To turn the stored direction
 * into the actual flow: Tx runs from A to B, and any other value runs from B to A. The host
 * queries test the host of each terminal. ConnectionsExtensions gathers the hosts that one
 * identifier or a sequence of them touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Connections
{
    [DataContract]
    public struct ConnectionID : IEquatable<ConnectionID>, IComparable<ConnectionID>, INetDecoratable
    {
        #region Constructors
        /// <summary>
        /// Chaining to this() assigns every field first, which a struct constructor needs before it
        /// may call the property setters.
        /// </summary>
        public ConnectionID(Terminal a, Terminal b, SignalFlows signalFlows) : this()
        {
            A = a;
            B = b;
            SignalFlows = signalFlows;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Order fixes the serialized sequence as A, then B, then SignalFlows.
        /// </summary>
        [DataMember(Order = 1)]
        public Terminal A
        {
            get => terminalA;
            private set => terminalA = value;
        }

        [DataMember(Order = 2)]
        public Terminal B
        {
            get => terminalB;
            private set => terminalB = value;
        }

        /// <summary>
        /// Tx to flow from A to B, Rx to flow from B to A
        /// </summary>
        [DataMember(Order = 3)]
        public SignalFlows SignalFlows
        {
            get => signalFlows;
            private set => signalFlows = value;
        }

        /// <summary>
        /// Example: with SignalFlows set to Tx, From is A and To is B; with any other value the two
        /// are swapped.
        /// </summary>
        public Terminal From => SignalFlows == SignalFlows.Tx ? A : B;

        public Terminal To => SignalFlows == SignalFlows.Tx ? B : A;
        #endregion
        #region Public Methods

        /// <summary>
        /// True when each host is an end of this connection; passing the same host twice only needs
        /// one terminal on that host.
        /// </summary>
        public bool IsBetween(HostID a, HostID b)
        {
            return TerminatesAtHost(a) && TerminatesAtHost(b);
        }

        public bool TerminatesAtHost(HostID hostId)
        {
            return A.HostID.Equals(hostId) || B.HostID.Equals(hostId);
        }
        #endregion
        #region IEquatable

        public override string ToString()
        {
            return string.Format("{0}-{1}({2})", A, B, SignalFlows);
        }

        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return string.Format("'{0}'-'{1}'({2})", A.ToDecoratedString(flags), B.ToDecoratedString(flags), SignalFlows);
        }

        public bool Equals(ConnectionID other)
        {
            return A.Equals(other.A) && B.Equals(other.B) && SignalFlows == other.SignalFlows;
        }

        /// <summary>
        /// Orders by A, then B, then the numeric value of SignalFlows. It returns 1 only when a
        /// terminal comparison reports exactly 1 or SignalFlows is larger, 0 only when all three
        /// fields match, and -1 in every other case.
        /// </summary>
        public int CompareTo(ConnectionID other)
        {
            if (A.CompareTo(other.A) == 1)
                return 1;
            if (A.Equals(other.A))
            {
                if (B.CompareTo(other.B) == 1)
                    return 1;
                if (B.Equals(other.B))
                {
                    if (SignalFlows > other.SignalFlows)
                        return 1;
                    else if (SignalFlows == other.SignalFlows)
                        return 0;
                }
            }
            return -1;
        }

        public override bool Equals(object obj)
        {
            // Null, or an object of any other runtime type, is never equal.
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType()) return false;
            return Equals((ConnectionID)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor combination wrap on overflow instead of throwing
            // in checked builds. It hashes the same three fields that Equals compares, so equal
            // values hash alike.
            unchecked
            {
                var hashCode = A.GetHashCode();
                hashCode = (hashCode * 397) ^ B.GetHashCode();
                hashCode = (hashCode * 397) ^ SignalFlows.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(ConnectionID left, ConnectionID right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ConnectionID left, ConnectionID right)
        {
            return !left.Equals(right);
        }
        #endregion

        private Terminal terminalA;
        private Terminal terminalB;
        private SignalFlows signalFlows;
    }

    public static class ConnectionsExtensions
    {
        public static IEnumerable<HostID> VisitedHosts(this ConnectionID connectionId)
        {
            // Yields A's host and then B's host; both are returned even when they are the same
            // host.
            return new[] { connectionId.A.HostID, connectionId.B.HostID };
        }

        public static IEnumerable<HostID> VisitedHosts(this IEnumerable<ConnectionID> connectionIds)
        {
            // A null sequence is reported through the assertion before SelectMany would use it.
            PriroraAssert.Assert(connectionIds != null, "connectionIds is null");
            // Distinct collapses repeats, so a host shared by consecutive connections appears
            // once.
            return connectionIds.SelectMany(HostsOf).Distinct();
            IEnumerable<HostID> HostsOf(ConnectionID connectionId) => connectionId.VisitedHosts();
        }
    }
}
