using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Class for detailing the properties of a meter.
    /// </summary>
    public class MeteringProfile
    {
        private readonly MeterDomain m_DomainId;
        private readonly short m_MaxTypes;
        private readonly int m_MaxSlots;
        private SignalFormat m_SignalFormat;
        private bool m_LatchOverloads;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domainId">Meter domian.</param>
        /// <param name="maxTypes">Maximum number of device in the domain.</param>
        /// <param name="maxSlots">Maximum number of slots of the device that have meters attached.</param>
        public MeteringProfile(MeterDomain domainId, short maxTypes, int maxSlots)
        {
            m_DomainId = domainId;
            m_MaxTypes = maxTypes;
            m_MaxSlots = maxSlots;
            // New profiles default to Linear, which selects the peak hold with overload refresher.
            SignalFormat = SignalFormat.Linear;
        }

        /// <summary>
        /// Meter domain.
        /// </summary>
        public MeterDomain DomainId
        {
            get { return m_DomainId; }
        }

        /// <summary>
        /// Maximum number of devices in the domain.
        /// </summary>
        public short MaxTypes
        {
            get { return m_MaxTypes; }
        }

        /// <summary>
        /// Maximum number of slots of the device that have meters attached.
        /// </summary>
        public int MaxSlots
        {
            get { return m_MaxSlots; }
        }

        /// <summary>
        /// How to interpreter the data emitted by the meter.
        /// </summary>
        public SignalFormat SignalFormat
        {
            get { return m_SignalFormat; }
            set { m_SignalFormat = value; }
        }

        /// <summary>
        /// If true, these meters latch the overload bit. Make sure this flag is tested before
        /// overload bit after performing a refresh, or else the bit won't be cleared.
        /// </summary>
        public bool LatchOverloads
        {
            get { return m_LatchOverloads; }
            set { m_LatchOverloads = value; }
        }

        /// <summary>
        /// Returns false if MeterEntry data is invalid and would cause metering to exceed the bounds of slot array.
        /// </summary>
        /// <param name="meterEntry">Entry to check.</param>
        /// <returns>Whether the values in the entry are valid.</returns>
        public bool MeterSpecificationIsInRange(MeterEntry meterEntry)
        {
            // Only upper bounds are checked, so negative type or slot numbers pass.
            return (meterEntry.MeterType < m_MaxTypes && meterEntry.MeterNum < m_MaxSlots);
        }

        /// <summary>
        /// Returns false if type and slot are not valid and would cause metering to exceed the bounds of slot array.
        /// </summary>
        /// <param name="type">The device type.</param>
        /// <param name="slot">The slot number in that device of interest.</param>
        /// <returns>Whether the values in the entry are valid.</returns>
        public bool MeterSpecificationIsInRange(short type, int slot)
        {
            return (type < m_MaxTypes && slot < m_MaxSlots);
        }

        /// <summary>
        /// Returns a factory, so every meter gets its own refresher with its own timestamps.
        /// Logarithmic meters get peak hold only, Linear meters also get overload timing, and any
        /// other format gets the plain base behaviour.
        /// </summary>
        internal Func<global::MeterSlots.MeterSlotValues> DecideRefreshMethod()
        {
            switch (SignalFormat)
            {
                case SignalFormat.Logarithmic:
                    return () => { return new global::MeterSlots.PeakHoldRefresher(); };
                case SignalFormat.Linear:
                    return () => { return new global::MeterSlots.PeakHoldOverloadRefresher(); };
                default:
                    return () => { return new global::MeterSlots.MeterSlotValues(); };
            }
        }

    }
}
