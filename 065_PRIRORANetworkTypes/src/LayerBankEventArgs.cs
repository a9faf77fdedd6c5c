using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Types which send and receive messages in a C# to C# network connection should
    /// be sure to mark them with the DataContract and DataMember attributes.  This does not
    /// guarantee they will in fact be serialized (if the networking code serializes, which may
    /// not be the case in the future), but it will make it easier.
    /// </summary>
    /// <remarks>
    /// Most of our C# to C# message types are derived from <see cref="ValueEventArgs"/>.
    /// </remarks>
    [ProtoBuf.ProtoContract, DataContract]
    public class LayerBankEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayerBankEventArgs" /> class.
        /// </summary>
        public LayerBankEventArgs()
        {
            // Defaults give an empty layer id rather than null, so Equals, GetHashCode and
            // ToString can read LayerId without a null check.
            LayerId = string.Empty;
            BankIndex = 1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayerBankEventArgs" /> class.
        /// </summary>
        /// <param name="layerId">The Layer name.</param>
        /// <param name="bankIndex">Index of the bank.</param>
        public LayerBankEventArgs(string layerId, int bankIndex)
        {
            // Null and empty both become the empty string, so two messages built from either
            // compare equal.
            if (string.IsNullOrEmpty(layerId))
            {
                layerId = string.Empty;
            }

            LayerId = layerId;
            BankIndex = bankIndex;
        }

        /// <summary>
        /// The protobuf field numbers 1 and 2 are the wire identity of these members; renumbering
        /// breaks peers that still use the old numbers.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember]
        public string LayerId { get; private set; }

        [ProtoBuf.ProtoMember(2), DataMember]
        public int BankIndex { get; private set; }

        #region IEquatable implementation

        /// <summary>
        /// Two instances of different runtime types are never equal, even with the same layer and
        /// bank, so a subclass never matches its base.
        /// </summary>
        public bool Equals(LayerBankEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.GetType() != GetType())
                return false;

            // The layer id is compared ordinally, so case differences make the instances unequal.
            return BankIndex.Equals(other.BankIndex) &&
                LayerId.Equals(other.LayerId, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LayerBankEventArgs);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // This combines the same two members that Equals compares, so equal instances share a
            // hash code.
            return (LayerId.GetHashCode() ^ Convert.ToInt32(BankIndex));
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0} Layer:{1}, Bank:{2}", base.ToString(), LayerId, BankIndex);
        }
    }
}
