using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class carries all data we need in
    /// order to prepare a meter such as a VU meter or a
    /// master meter.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class MeterPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// We need to keep a list of meter sources;
        /// these sources are typically a limited set
        /// of combinations of path matrix values
        /// (for meters on channels/sub groups)
        /// or butlers/bus buttons (for bespoke top meters).
        /// 
        /// If we're making a channel meter, we should receive
        /// a StereoLink value and a LeftConnector value.
        /// The client should be able to
        /// decide what metering source this corresponds to;
        /// pass this source via the list so other events
        /// can refer to it.
        /// 
        /// Note, this doesn't imply that every combination of
        /// values is relevant; multiple channels can refer to
        /// the same meter source, so if they receive the same
        /// LeftConnector and StereoLinkValue, they're the same
        /// source: only one source is relevant.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private List<SourceInfo> m_sourceInfoList
            = new List<SourceInfo>();

        /// <summary>
        /// How the overload indicator is drawn; the property summary says it applies when at least
        /// one source is passed.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        private MeterOverloadDisplayMode m_meterOverloadDisplayMode;

        /// <summary>
        /// When true, the client should not apply its own ballistics on top of the values it
        /// receives.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(3)]
        private bool m_ballisticsAlreadyApplied;

        /// <summary>
        /// Default Constructor. Called by protocol buffers.
        /// </summary>
        public MeterPrepareEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Get the number of meter sources.
        /// </summary>
        public int NumMeterSources
        {
            // LINQ Count() over a List reads the Count property, so this costs no more than the
            // property.
            get { return m_sourceInfoList.Count(); }
        }

        /// <summary>
        /// Gets the list of meter sources.
        /// </summary>
        public List<SourceInfo> SourceInfoList
        {
            // The live list is returned, not a copy, so callers that add or remove here change
            // this instance.
            get { return m_sourceInfoList; }
        }

        /// <summary>
        /// Gets or sets a value indicating the display mode to use if
        /// the number of source passed here is greater than 'zero'.
        /// </summary>
        public MeterOverloadDisplayMode MeterOverloadDisplayMode
        {
            get { return this.m_meterOverloadDisplayMode; }
            set { this.m_meterOverloadDisplayMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ballistics were 
        /// 'pre-applied' to the Consoles meter service
        /// </summary>
        public bool BallisticsAlreadyApplied
        {
            get { return m_ballisticsAlreadyApplied; }
            set { m_ballisticsAlreadyApplied = value; }
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>A copy of this prepare event args instance. Subsequent changes to the copy will not affect the original.</returns>
        public override object Clone()
        {
            // The base copy shares the source list with this instance, so the list is replaced
            // below.
            object result = base.Clone();
            MeterPrepareEventArgs mresult = result as MeterPrepareEventArgs;

            // A fresh list with each source cloned keeps the copy from sharing the list with this
            // instance. Each SourceInfo is only memberwise-cloned, so its MeterEntry and
            // formatting info are still the same objects.
            mresult.m_sourceInfoList = new List<SourceInfo>(this.m_sourceInfoList.Count);
            // Calling the virtual Clone keeps each item's runtime type, so a DspPeakSourceInfo is
            // copied as a DspPeakSourceInfo.
            this.m_sourceInfoList.ForEach(item => mresult.m_sourceInfoList.Add((SourceInfo) item.Clone()));

            return mresult;
        }

        /// <summary>
        /// This class describes a 'meter source' i.e. a source that will be converted to a 
        /// set of meter updates at regular intervals while metering is running.
        /// </summary>
        [ProtoContract, ProtoInclude(100, typeof(DspPeakSourceInfo))]
        [System.Runtime.Serialization.DataContract]
        public class SourceInfo : System.ICloneable
        {
            /// <summary>
            /// Identifies the source to the client. The client treats it as opaque and only passes
            /// it back.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(1)]
            private MeterEntry m_meterEntry;

            /// <summary>
            /// Stereo for a typical bus meter; a master meter can be multichannel.
            /// </summary>
            [ProtoMember(2)]
            [System.Runtime.Serialization.DataMember]
            private MeterSourceFormattingInfo m_formattingInfo;

            /// <summary>
            /// Initializes a new instance of the <see cref="SourceInfo"/> class.
            /// </summary>
            /// <param name="meterEntry">The meter entry.</param>
            /// <param name="sourceFormattingInfo">The format of this meter stream.</param>
            public SourceInfo(MeterEntry meterEntry, MeterSourceFormattingInfo sourceFormattingInfo)
            {
                m_meterEntry = meterEntry;
                m_formattingInfo = sourceFormattingInfo;
            }

            /// <summary>
            /// Empty constructor for de-serialisation.
            /// </summary>
            public SourceInfo()
            {
            }

            /// <summary>
            /// Gets the meter entry - indicates the meter entry the client can use when metering, to identify the
            /// source. This is 'opaque' to the client, who should only use this class as it is.
            /// </summary>
            public MeterEntry MeterEntry
            {
                get { return m_meterEntry; }
            }

            /// <summary>
            /// Gets the format of this meter stream. For stereo buss meters, this is often stereo; however for 
            /// master meters it can be multichannel.
            /// </summary>
            public MeterSourceFormattingInfo FormattingInfo { get { return m_formattingInfo; } }

            /// <summary>
            /// Returns a copy of this instance.
            /// </summary>
            /// <returns>A copy of this source. Subsequent changes to the copy will not affect the original.</returns>
            public virtual object Clone()
            {
                // A shallow copy, so the meter entry and formatting info are shared with the
                // original unless they are value types.
                return this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Class for updates for dsp peak meters - we have a 'dsp peak meter entry' 
        /// that we need to use during periodic update (when the Master Meter get meter data via IMeterService)
        /// so it returns VU and dsp peak meter updates
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        [ProtoContract]
        public class DspPeakSourceInfo : SourceInfo
        {
            /// <summary>
            /// Initialises a new instance of the <see cref="DspPeakSourceInfo"/> class.
            /// </summary>
            /// <param name="dspPeakMeterEntry">The meter ID to use for peaks.</param>
            /// <param name="meterEntry">The normal VU meter entry.</param>
            /// <param name="sourceFormattingInfo">The format for the meter data.</param>
            public DspPeakSourceInfo(MeterEntry dspPeakMeterEntry, MeterEntry meterEntry, MeterSourceFormattingInfo sourceFormattingInfo)
                : base(meterEntry, sourceFormattingInfo)
            {
                // A second entry carrying the DSP peak data for this source, alongside the VU
                // entry held by the base class.
                this.DspPeakMeterEntry = dspPeakMeterEntry;
            }

            /// <summary>
            /// Default constructor for de-serialisation.
            /// </summary>
            public DspPeakSourceInfo()
                : base()
            {
            }

            /// <summary>
            /// Gets the meter entry - indicates the meter ID to use for dsp peak metering.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            [ProtoMember(1)]
            public MeterEntry DspPeakMeterEntry { get; private set; }
        }
    }
}
