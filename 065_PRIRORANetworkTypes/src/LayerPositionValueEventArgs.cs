/*
 * Identifies a layer by name and index as an event payload. Equality needs the same runtime type,
 * an ordinally equal name and the same index.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class LayerPositionValueEventArgs : ValueEventArgs
    {
        public LayerPositionValueEventArgs() { /* Required by ProtoBuf.Net */ }
        public LayerPositionValueEventArgs(string layerName, int layerIndex)
        {
            LayerName = layerName;
            LayerIndex = layerIndex;
        }

        [ProtoMember(1), DataMember]
        public string LayerName { get; set; }

        [ProtoMember(2), DataMember]
        public int LayerIndex { get; set; }

        public override string ToString() { return base.ToString() + " " + LayerName + " " + LayerIndex; }
        /// <summary>
        /// Unlike ToString, this leaves out the base class text; a null name formats as empty,
        /// giving " 3" for index 3.
        /// </summary>
        public override string ToDisplayString() { return String.Format("{0} {1}", LayerName, LayerIndex); }

        public bool Equals(LayerPositionValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.GetType() != GetType())
                return false;
            // Ordinal comparison is case-sensitive, so "Main" and "main" differ; two null names
            // count as equal.
            return string.Equals(LayerName, other.LayerName, StringComparison.Ordinal) && LayerIndex == other.LayerIndex;
        }

        public override bool Equals(object obj)
        {
            // The as-cast turns a non-matching type into null, which the typed overload rejects.
            return Equals(obj as LayerPositionValueEventArgs);
        }

        public override int GetHashCode()
        {
            // A null LayerName, which the parameterless constructor leaves it as, hashes as zero.
            return (LayerName == null ? 0 : LayerName.GetHashCode()) ^ LayerIndex;
        }
    }
}
