/*
 * Serves as the base for named protocols that build connections. Each instance registers itself in
 * the process-wide registry when constructed. Two protocols are equal exactly when their names
 * match, and hashing also uses the name.
 */
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SolraLor
{
    public abstract class CommunicationsProtocol : IEquatable<CommunicationsProtocol>
    {
        public abstract Signals SupportedSignals { get; }

        private readonly string m_name;

        public abstract Connection BuildConnection(ConnectionID id, NetworkTypes.IODevice.RedundancyRank redundancy = NetworkTypes.IODevice.RedundancyRank.Main);

        /// <summary>
        /// Because registration happens here, constructing a second protocol with a name already
        /// registered throws InvalidOperationException from the registry. Registration also runs
        /// before any derived constructor body.
        /// </summary>
        protected CommunicationsProtocol(string name) 
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name), $"{nameof(CommunicationsProtocol)}: string param 'name' is null or empty");
            m_name = name;
            CommunicationsProtocolRegistry.Instance.Register(this);
        }

        public string Name => m_name;

        public override bool Equals(object obj) => Equals(obj as CommunicationsProtocol);

        public override int GetHashCode() => Name.GetHashCode();

        /// <summary>
        /// The == check here compares references. Otherwise equality is by Name alone, consistent
        /// with GetHashCode.
        /// </summary>
        public virtual bool Equals(CommunicationsProtocol other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            return Name == other.Name;
        }

        public override string ToString()
            => Name;
    }
}
