using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class bundles everything that is
    /// needed in order to prepare a graph of RR Assigner meters
    /// such as we can display on the channel editor.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [ProtoContract]
    public class RegularityRegularMeterGraphPrepareEventArgs : MeterGraphPrepareEventArgs
    {
        /// <summary>
        /// Default Constructor. Called by protocol buffers.
        /// </summary>
        public RegularityRegularMeterGraphPrepareEventArgs()
            : base()
        {
            // NotSet and 0 mark an instance with no regular chosen yet.
            this.Regularity = AssignerRegularity.NotSet;
            this.Regular = 0;
        }

        /// <summary>
        /// Initialises a new instance with the given regularity and regular.
        /// </summary>
        /// <param name="regularity">The form of regular to use.</param>
        /// <param name="regular">The regular (bus number or group number).</param>
        public RegularityRegularMeterGraphPrepareEventArgs(AssignerRegularity regularity, int regular)
        {
            this.Regularity = regularity;
            this.Regular = regular;
        }

        /// <summary>
        /// Gets or sets the form of regular to use
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        public AssignerRegularity Regularity { get; set; }

        /// <summary>
        /// Gets or sets the regular (bus number or group number)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        public int Regular { get; set; }

        /// <summary>
        /// Returns a text representation of this object.
        /// </summary>
        /// <returns>A text representation of this object.</returns>
        public override string ToString()
        {
            // Adds the regularity and the bus or group number to the base text.
            return base.ToString() + " " + this.Regularity + " " + this.Regular;
        }
    }
}
