using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class carries all data we need in
    /// order to prepare a Lissajous metering graph.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class LissajousGraphPrepareEventArgs : PrepareEventArgs
    {

        /// <summary>
        /// Default Constructor. Called by protocol buffers.
        /// </summary>
        public LissajousGraphPrepareEventArgs():base()
        {
        }

        /// <summary>
        /// Gets sets the label for the x axis.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        public string XLabel { get; set; }

        /// <summary>
        /// Getrs sets the label for the y axis.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        public string YLabel { get; set; }

        /// <summary>
        /// Get sets the first meter entry we need to prepare.
        /// The client should assume the metering we receive
        /// will be for the right channel for this meter and
        /// the left channel is the next sequential
        /// meter entry.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(3)]
        public MeterEntry FirstGraphMeterEntry { get; set; }

        /// <summary>
        /// The number of meter points to pass in each bundle.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(4)]
        public int NumGraphPoints { get; set; }

    }
}
