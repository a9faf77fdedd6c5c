using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class carries all data we need in
    /// order to prepare a jellyfish metering graph.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class JellyfishGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="JellyfishGraphPrepareEventArgs"/> class.
        /// </summary>
        public JellyfishGraphPrepareEventArgs()
        {
            // Starts out non-null so an instance that has never been filled reports NumNodes 0 and
            // can be added to.
            NodeInfoList = new List<NodeInfo>();
        }

        /// <summary>
        /// Gets the list of nodes in the jellyfish graph
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        public List<NodeInfo> NodeInfoList { get; private set; }

        /// <summary>
        /// Gets the number of nodes in the Jellyfish description
        /// </summary>
        public int NumNodes
        {
            get
            {
                // The private setter allows this to be null; an empty or null list both count as
                // 0.
                if (NodeInfoList != null)
                {
                    return NodeInfoList.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance. Subsequent changes to the copy will not affect the original.</returns>
        public override object Clone()
        {
            object result = base.Clone();
            JellyfishGraphPrepareEventArgs clone = result as JellyfishGraphPrepareEventArgs;

            // The clone gets its own list, so edits to the copy's list do not reach the original.
            clone.NodeInfoList = new List<NodeInfo>(this.NumNodes);
            // This throws if NodeInfoList is null, even though NumNodes above allows for null.
            this.NodeInfoList.ForEach(item => clone.NodeInfoList.Add((NodeInfo)item.Clone()));

            return clone;
        }


        /// <summary>
        /// Provides a copyable description of a single leg
        /// or "jellyfish tendril".
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        [ProtoContract]
        public class NodeInfo:ICloneable
        {
            /// <summary>
            /// Gets or sets the leg number of this tendril.
            /// These numbers are suitable for passing to the Jellyfish,
            /// to select this leg, and describe a solo bus or channel path.
            /// Note that the internal structure of this enum dictates
            /// where the particular gain or whatever is shown.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(1)]
            public int LegNum { get; set; }

            /// <summary>
            /// Gets or sets the text to display for this leg/tendril.
            /// Initialised to Null.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(2)]
            public string Label { get; set; }

            /// <summary>
            /// Gets or sets the display angle.
            /// This controls how far out a tendril should be placed
            /// around the jellyfish.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(3)]
            public double DisplayAngle { get; set; }

            /// <summary>
            /// Gets or sets the description of which part of the parameter
            /// to meter on this leg.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(4)]
            public FormatComponentType ComponentType { get; set; }

            /// <summary>
            /// Gets or sets the meter entry where our meter data can be found, for this tendril.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(5)]
            public MeterEntry MeterEntry { get; set; }

            /// <summary>
            /// Creates a shallow copy of this instance.
            /// </summary>
            /// <returns>A copy of this NodeInfo instance.</returns>
            public object Clone()
            {
                // A shallow copy; the Label string is shared, but strings cannot be changed, so
                // that is harmless.
                return this.MemberwiseClone();
            }

            /// <summary>
            /// Equalses the specified object.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Equals(obj as NodeInfo);
            }

            /// <summary>
            /// Equalses the specified other event args.
            /// </summary>
            protected bool Equals(NodeInfo other)
            {
                if (other == null) { return false; }
                if (ReferenceEquals(other, this)) { return true; }
                // An exact type match, so a subclass never compares equal to a NodeInfo, and
                // equality stays symmetric.
                if (other.GetType() != this.GetType()) { return false; }

                // Label uses an ordinal comparison and may be null on both sides.
                // MeterEntry.Equals is called on this instance's own entry.
                return this.LegNum == other.LegNum
                       && String.Equals(this.Label, other.Label, StringComparison.Ordinal)
                       && this.DisplayAngle.Equals(other.DisplayAngle)
                       && this.ComponentType == other.ComponentType
                       && this.MeterEntry.Equals(other.MeterEntry);
            }

            /// <summary>
            /// Gets the hash code.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int result = this.LegNum;
                    // 397 is an odd multiplier that spreads the fields. A null Label adds 0, in
                    // step with Equals treating two nulls as equal.
                    result = (result * 397) ^ (this.Label != null ? this.Label.GetHashCode() : 0);
                    result = (result * 397) ^ this.DisplayAngle.GetHashCode();
                    result = (result * 397) ^ (int)this.ComponentType;
                    result = (result * 397) ^ this.MeterEntry.GetHashCode();
                    return result;
                }
            }
        }
    }
}
