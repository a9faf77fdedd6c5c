using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Connections
{
    /// <summary>
    /// Represents a high-level SolraLor connection between two Terminals, indicating they have the compatible hardware and drivers to support the specified Signals over the connection. Relevant managers should be used to establish the specific SolraLor runtime logic associated with the connection.
    /// </summary>
    [DataContract]
    public sealed class Connection : NetEntity<ConnectionID>, IEquatable<Connection>, IDeepCloneable, ICarriesSignals, INetDecoratable
    {
        /// <summary>
        /// The terminals and flow are copied from the id, and NetID rebuilds an equal id from them.
        /// The rank defaults to the enum's zero value.
        /// </summary>
        public Connection(ConnectionID id,
                          Classification classification,

                          Signals supportedDataTypes,
                          RedundancyRank redundancy = default(RedundancyRank),
                          bool isVirtual = false)
        {
            TerminalA = id.A;
            TerminalB = id.B;
            SignalFlows = id.SignalFlows;

            Classification = classification;
            CarriedSignals = supportedDataTypes;
            Redundancy = redundancy;
            IsVirtual = isVirtual;
        }

        /// <summary>
        /// The base copy carries NetEntity state; the fields here are then copied member by member.
        /// DeepClone relies on this.
        /// </summary>
        public Connection(Connection other) : base(other)
        {
            TerminalA = other.TerminalA;
            TerminalB = other.TerminalB;
            SignalFlows = other.SignalFlows;

            Classification = other.Classification;
            CarriedSignals = other.CarriedSignals;
            Redundancy = other.Redundancy;
            IsVirtual = other.IsVirtual;
        }

        public override ConnectionID NetID
        {
            get { return new ConnectionID(TerminalA, TerminalB, SignalFlows); }
        }

        /// <summary>
        /// The description of one of the Terminals involved in the Connection. Whether TerminalA is the sender or the recipient depends on the Connection's Signal Flow
        /// </summary>
        [DataMember(Order=1)]
        public Terminal TerminalA { get; private set; }
        /// <summary>
        /// The description of one of the Terminals involved in the Connection. Whether TerminalB is the sender or the recipient depends on the Connection's Signal Flow
        /// </summary>
        [DataMember(Order = 2)]
        public Terminal TerminalB { get; private set; }

        /// <summary>
        /// The DataMember orders fix the serialized field sequence. Changing them alters the stored
        /// or sent layout.
        /// </summary>
        [DataMember(Order = 3)]
        public SignalFlows SignalFlows { get; private set; }

        /// <summary>
        /// The high-level type of connection, indicating the cabling/viring medium of the connection.
        /// </summary>
        [DataMember(Order = 4)]
        public Classification Classification { get; private set; }

        /// <summary>
        /// The main attribute of the Connection, indicating the valid signals supported by the API, hardware, and driver.
        /// </summary>
        [DataMember(Order = 5)]
        public Signals CarriedSignals { get; private set; }

        [DataMember(Order = 6)]
        public RedundancyRank Redundancy { get; private set; }

        [DataMember(Order = 7)]
        public bool IsVirtual { get; private set; }

        /// <summary>
        /// Only a Tx flow treats A as the sender. Every other flow value, including any combined
        /// one, makes B the sender.
        /// </summary>
        public Terminal FromTerminal
        {
            get { return (SignalFlows != SignalFlows.Tx) ? TerminalB : TerminalA; }
        }

        public Terminal ToTerminal
        {
            get { return (SignalFlows != SignalFlows.Tx) ? TerminalA : TerminalB; }
        }

        public IEnumerable<Terminal> GetTerminals()
        {
            return new[]{ TerminalA, TerminalB };
        }

        /// <summary>
        /// This indicates that one of the Terminals of this Connection is for the provided hostId Host.
        /// </summary>
        public bool TerminatesAtHost(HostID hostId)
        {
            // Both ends are checked, so a link whose two ends are on the same host still matches
            // once.
            return TerminalA.HostID.Equals(hostId) || TerminalB.HostID.Equals(hostId);
        }

        #region IDeepCloneable

        public object DeepClone()
        {
            return new Connection(this);
        }

        #endregion

        #region IEquatable

        public bool Equals(Connection other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality covers every data field but not NetStatus or tags, so two connections in
            // different runtime states still compare equal.
            return TerminalA.Equals(other.TerminalA) &&
                TerminalB.Equals(other.TerminalB) &&
                SignalFlows == other.SignalFlows &&
                Classification.Equals(other.Classification) &&
                CarriedSignals == other.CarriedSignals &&
                Redundancy == other.Redundancy &&
                IsVirtual == other.IsVirtual;
        }

        /// <summary>
        /// The hash uses the same fields as Equals, which keeps dictionary and set lookups
        /// consistent.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = TerminalA.GetHashCode();
                hashCode = (hashCode * 397) ^ TerminalB.GetHashCode();
                hashCode = (hashCode * 397) ^ SignalFlows.GetHashCode();
                hashCode = (hashCode * 397) ^ Classification.GetHashCode();
                hashCode = (hashCode * 397) ^ CarriedSignals.GetHashCode();
                hashCode = (hashCode * 397) ^ Redundancy.GetHashCode();
                // This step uses & rather than *, so it masks the accumulated value with 397
                // before the final xor.
                hashCode = hashCode & 397 ^ IsVirtual.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Connection) obj);
        }

        #endregion

        #region ICarriesSignals

        public bool CarriesSignalTypes(Signals targetTypes)
        {
            // This is a subset test. For example, with carried = 0b0110 and target 0b0100 the
            // result is true, but target 0b1100 gives false. A target of zero always matches.
            return (targetTypes & CarriedSignals) == targetTypes;
        }

        #endregion

        #region IDecoratable

        public override string ToString()
        {
            return new StringBuilder()
                .Append(NetID)
                .Append(" [").Append(NetStatus).Append("] ")
                .Append("Classification: ").Append(Classification).Append(" ")
                .Append("Carries: ").Append(CarriedSignals).Append(" ")
                .Append("Redundancy: ").Append(Redundancy).Append(" ")
                .Append(IsVirtual ? "[virtual]" : string.Empty)
                .ToString();
        }

        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            StringBuilder sb = new StringBuilder()
                .Append(NetID.ToDecoratedString(flags))
                .Append(" [").Append(NetStatus).Append(']');

            // Without the Verbose flag only the id and status are printed. Tags appear only when
            // verbose output is also multi-line.
            if (flags.HasBitFlag(DecoratedStringFlags.Verbose))
            {
                bool singleLine = flags.HasBitFlag(DecoratedStringFlags.SingleLine);
                // The separator is still appended after Redundancy, so single-line output ends
                // with a trailing space when the connection is not virtual.
                char separator = singleLine ? ' ' : '\n';
                sb.Append(separator).Append("Classification: ").Append(Classification)
                    .Append(separator).Append("Carries: ").Append(CarriedSignals)
                    .Append(separator).Append("Redundancy: ").Append(Redundancy).Append(separator);
                if (IsVirtual)
                {
                    sb.Append("[virtual]");
                }

                if (!singleLine)
                {
                    sb.AppendLine(TagsString);
                }
            }

            return sb.ToString();
        }
        #endregion

    }
}
