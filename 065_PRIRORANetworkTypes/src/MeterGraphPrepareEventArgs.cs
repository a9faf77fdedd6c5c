using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class carries all data we need in
    /// order to prepare a meter graph such as a PL graph
    /// or a Regularity Regular graph.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    [ProtoInclude(100, typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    public class MeterGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// We need to keep a list of meter source;
        /// One entry in the list corresponds to a set of
        /// contiguous meters, such as Fader levels on
        /// subgroups1-10 or Aux levels on physical outputs
        /// 1-6.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private List<SourceInfo> m_sourceInfoList
            = new List<SourceInfo>();


        /// <summary>
        /// Default Constructor. Called by protocol buffers.
        /// </summary>
        public MeterGraphPrepareEventArgs():base()
        {
        }

        /// <summary>
        /// Get the number of graph meter sources
        /// </summary>
        public int NumGraphSources
        {
            // One count per contiguous run of meters, not per meter; for example, one source with
            // NumMeters 10 counts as 1.
            get { return m_sourceInfoList.Count(); }
        }

        /// <summary>
        /// Gets the list of meter graph source information
        /// </summary>
        public List<SourceInfo> SourceInfoList
        {
            // The live list, so changes made through it alter this instance.
            get { return m_sourceInfoList; }
        }
        
        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance. Subsequent changes to the copy will not affect the original.</returns>
        public override object Clone()
        {
            object result = base.Clone();
            MeterGraphPrepareEventArgs clone = result as MeterGraphPrepareEventArgs;
            // If the base Clone gives back some other type, the base copy is returned as it is and
            // its list is not deep-copied.
            if (clone != null)
            {
                // Each source is cloned into a new list so the copy does not share the list with
                // the original.
                clone.m_sourceInfoList = new List<SourceInfo>(this.m_sourceInfoList.Count);
                this.m_sourceInfoList.ForEach(item => clone.m_sourceInfoList.Add((SourceInfo)item.Clone()));

                return clone;
            }

            return result;
        }

        /// <summary>
        /// Describes a graph entry
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        [ProtoContract]
        public class SourceInfo : System.ICloneable
        {
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(1)]
            private MeterEntry m_firstMeter;


            /// <summary>
            /// Count of meters starting at m_firstMeter; for example, FirstMeter plus NumMeters 6
            /// covers six consecutive entries.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(2)]
            private int m_numMeters;

            [System.Runtime.Serialization.DataMember]
            [ProtoMember(3)]
            private MeterSourceFormattingInfo m_formattingInfo;

            /// <summary>
            /// Initializes a new instance of the <see cref="SourceInfo"/> class.
            /// </summary>
            public SourceInfo(MeterEntry firstMeter, int numMeters, MeterSourceFormattingInfo sourceFormattingInfo)
            {
                m_firstMeter = firstMeter;
                m_numMeters = numMeters;
                m_formattingInfo = sourceFormattingInfo;
            }

            /// <summary>
            /// Empty constructor for de-serialisation.
            /// </summary>
            public SourceInfo()
            {
            }

            /// <summary>
            /// Get the meter entry of our first meter.
            /// </summary>
            public MeterEntry FirstMeter { get { return m_firstMeter; } }

            /// <summary>
            /// Gets number of contiguous meters represented by this source.
            /// </summary>
            public int NumMeters { get { return m_numMeters; } }

            /// <summary>
            /// Gets the formatting info that should be applied to this source.
            /// </summary>
            public MeterSourceFormattingInfo FormattingInfo { get { return m_formattingInfo; } }

            /// <summary>
            /// Returns a copy of this instance.
            /// </summary>
            /// <returns>Returns a copy of this instance.</returns>
            public virtual object Clone()
            {
                // A shallow copy, so FirstMeter and the formatting info are shared with the
                // original unless they are value types.
                return this.MemberwiseClone();
            }
        }
    }
}
