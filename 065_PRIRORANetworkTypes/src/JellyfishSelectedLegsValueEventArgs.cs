using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class is used to set and indicate
    /// the selected leg on the jellyfish.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class JellyfishSelectedLegsValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="JellyfishSelectedLegsValueEventArgs"/> class from being created.
        /// ** Do not use
        /// </summary>
        private JellyfishSelectedLegsValueEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JellyfishSelectedLegsValueEventArgs"/> class.
        /// </summary>
        /// <param name="newestSelectedLegNum">The leg number of the newest selected leg.</param>
        /// <param name="oldestSelectedLegNum">The leg number of the oldest selected leg.</param>
        public JellyfishSelectedLegsValueEventArgs(int newestSelectedLegNum, int oldestSelectedLegNum)
        {
            // Both numbers may be the same leg, which is how a single selection is stored.
            this.NewestSelectedLegNum = newestSelectedLegNum;
            this.OldestSelectedLegNum = oldestSelectedLegNum;
        }

        /// <summary>
        /// Gets the leg number of the newest selected leg, or the only selected
        /// leg when it is not a dual select Jellyfish.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        public int NewestSelectedLegNum { get; private set; }

        /// <summary>
        /// Gets the leg number of the oldest selected leg, or the only selected
        /// leg when it is not a dual select Jellyfish.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        public int OldestSelectedLegNum { get; private set; }

        /// <summary>
        /// Use a Leg Num to process the selection.
        /// Allows toggling in 'Dual' mode - returning a new JP with the right order (latest/oldest)
        /// </summary>
        /// <param name="legNum">The number of the leg</param>
        /// <returns>The new selection.</returns>
        public JellyfishSelectedLegsValueEventArgs ProcessSelection(int legNum)
        {
            // Picking the newest leg again keeps the pair unchanged. Otherwise the clicked leg
            // becomes newest and the previous newest becomes oldest, and the old oldest is
            // dropped. Example: newest 3 and oldest 5, then pick 7, gives newest 7 and oldest 3.
            if (legNum == this.NewestSelectedLegNum)
            {
                return new JellyfishSelectedLegsValueEventArgs(legNum, this.OldestSelectedLegNum);
            }
            return new JellyfishSelectedLegsValueEventArgs(legNum, this.NewestSelectedLegNum);
        }

        /// <summary>
        /// Gets a value indicating whether a particular leg is contained
        /// in our list of selected legs.
        /// </summary>
        /// <param name="legNum">The legpoint we need to consider.</param>
        /// <returns>True if the legpoint is currently selected</returns>
        public bool IsSelected(int legNum)
        {
            // True for either of the two slots, so at most two legs are ever reported as selected.
            return (legNum == this.NewestSelectedLegNum || legNum == this.OldestSelectedLegNum);
        }

        /// <summary>
        /// Our standard equals.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>Equality</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as JellyfishSelectedLegsValueEventArgs);
        }

        /// <summary>
        /// Equalses the specified object.
        /// </summary>
        /// <param name="other">The others object to compare against.</param>
        /// <returns>Equality</returns>
        protected bool Equals(JellyfishSelectedLegsValueEventArgs other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(other, this)) { return true; }
            // An exact type match keeps equality symmetric with any subclass.
            if (other.GetType() != this.GetType()) { return false; }

            return this.NewestSelectedLegNum == other.NewestSelectedLegNum
                && this.OldestSelectedLegNum == other.OldestSelectedLegNum;
        }

        /// <summary>
        /// A hash implementation.
        /// </summary>
        /// <returns>A hash code</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = this.NewestSelectedLegNum;
                // unchecked lets the multiply wrap on overflow instead of throwing.
                result = (result * 397) ^ (int)OldestSelectedLegNum;
                return result;
            }
        }
    }
}
