/*
 * Turns the largest raw reading among the MeterInfo entries into one of five gate states and shows
 * that state on three traffic-light LEDs, each either fully on or off. Refresh recomputes the
 * state, and Reset and the constructor return it to OnNoHost. The intensity properties only read
 * the state, so they change only after Refresh or Reset.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Traffic Light meter gate level for C-Series.
    /// </summary>
    public class MeteredCSeriesGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;

        private enum GateState
        {
            /// <summary>
            /// Lit LEDs per state: OffLocked lights closed; OffNoHost lights transition; OffLink
            /// lights closed and transition; OnIdleMute lights open; OnNoHost lights none.
            /// </summary>
            OffLocked, OffNoHost, OffLink, OnIdleMute, OnNoHost
        }
        private GateState m_GateState;

        private const double c_kOffLocked = 1.0;
        private const double c_kOffNoHost = 2.0;
        private const double c_kOffLink = 3.0;
        private const double c_kOnIdleMute = 4.0;
        /// <summary>
        /// Constructor.
        /// </summary>
        public MeteredCSeriesGateTrafficLightLevel()
        {
            m_GateState = GateState.OnNoHost;
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <inheritdoc />
        public bool MeterOffViaDsp
        {
            // Always false, so this gate never reports its meter as switched off.
            get { return false;
            }
        }

        /// <summary>
        /// Determines closed light brightness based on the gate condition.
        /// </summary>
        public double ClosedLedIntensity
        {
            get
            {
                return ( m_GateState == GateState.OffLocked ||
                         m_GateState == GateState.OffLink 
                       ) ? 1.0 : 0.0;
            }
        }

        /// <inheritdoc/>
        public double TransitionLedIntensity
        {
            get
            {
                return (m_GateState == GateState.OffNoHost ||
                        m_GateState == GateState.OffLink
                       ) ? 1.0 : 0.0;
            }
        }

        /// <inheritdoc />
        public double OpenLedIntensity
        {
            get
            {
                return (m_GateState == GateState.OnIdleMute) ? 1.0 : 0.0;
            }
        }

        /// <inheritdoc />
        public void Refresh()
        {
            // The NaN start works with Double.CompareTo, which ranks NaN below every number: NaN
            // readings never replace a value, and the first real reading always does. Example:
            // entries NaN, 1.0 and 3.0 give 3.0, which maps to OffLink.
            double condition = double.NaN;

            // A load of things can drive this state so just pick the biggest number
            if (null != MeterInfo)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    double val = MeterSlots.GetRawMeterValue(meterEntry);

                    if (condition.CompareTo(val) < 0)
                    {
                        condition = val;
                    }
                }
            }

            // Still NaN when MeterInfo is null, has no entries, or holds only NaN readings.
            if (Double.IsNaN(condition))
            {
                m_GateState = GateState.OnNoHost;
            }
            else
            {
                // Only exact matches count, so 0, 2.5 or 5 all fall through to OnNoHost.
                m_GateState = condition.Equals(c_kOffLocked)
                    ? GateState.OffLocked
                    : condition.Equals(c_kOffNoHost)
                        ? GateState.OffNoHost
                        : condition.Equals(c_kOffLink)
                            ? GateState.OffLink
                            : condition.Equals(c_kOnIdleMute)
                                ? GateState.OnIdleMute
                                : GateState.OnNoHost;  // Default case due to legacy compatibility, may send 0 for on idle or on no host
            }
        }

        /// <inheritdoc />
        public void Reset()
        {
            m_GateState = GateState.OnNoHost;
        }
    }
}
