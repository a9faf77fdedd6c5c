using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The model class of a device on the network, by model name, and whether devices of the
    /// model are handled through a domain.
    /// </summary>
    [DataContract]
    public class Classification : IEquatable<Classification>
    {
        /// <summary>
        /// No known model.
        /// </summary>
        public static readonly Classification None = new Classification(string.Empty);

        public Classification(string modelName, bool domainBased = false)
        {
            Name = modelName ?? string.Empty;
            DomainBased = domainBased;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public bool DomainBased { get; private set; }

        public string UserFriendlyName => Name;

        public bool Equals(Classification other)
        {
            return other != null && Name == other.Name && DomainBased == other.DomainBased;
        }

        public override bool Equals(object obj) => Equals(obj as Classification);

        public override int GetHashCode() => Name.GetHashCode() ^ DomainBased.GetHashCode();

        public override string ToString() => Name;
    }
}
