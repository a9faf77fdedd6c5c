/*
 * Turns incoming delta events into integer steps on a fixed target scale. It keeps the fractional
 * remainder between calls so that small moves add up.
 */
namespace PRIRORA.NetworkTypes
{
    using System;

    public class DeltaValueDecoder
    {
        private readonly int m_targetNominalFullScaleDelta;
        private readonly int m_targetMinDelta;
        private double m_pendingDeltaFraction;
        private int m_lastDeltaTickCount;

        private const int SmallDeltaTimeout = 2000;

        public DeltaValueDecoder(int targetNominalFullScaleDelta, int targetMinDelta = 1)
        {
            m_targetNominalFullScaleDelta = targetNominalFullScaleDelta;
            m_targetMinDelta = targetMinDelta;
            m_pendingDeltaFraction = 0.0;
        }

        public int ProcessDeltaValue(DeltaValueEventArgs deltaValueEventArgs)
        {
            var tickCount = Environment.TickCount;
            var interval = tickCount - m_lastDeltaTickCount;
            m_lastDeltaTickCount = tickCount;

            // A negative gap, or one over 2000 ms since the previous call, discards the stored
            // remainder and starts accumulating afresh.
            if (interval < 0 || interval > SmallDeltaTimeout)
                m_pendingDeltaFraction = 0.0;

            // Passes the field by ref, so the call adds this event's leftover fraction and removes
            // whatever whole steps it pays out.
            return deltaValueEventArgs.GetAntiAliasedScaledDeltaAndAccumulate(m_targetNominalFullScaleDelta, m_targetMinDelta, ref m_pendingDeltaFraction);
        }
    }
}
